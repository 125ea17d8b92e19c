/*
 * Carries a single string value in CodigoBelvevik.
 */
namespace Telvorix.Integra.Local.Infra.Model
{
    public class ProUsuAModel
    {
        public string CodigoBelvevik { get; set; }
    }
}
