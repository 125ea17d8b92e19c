/*
 * Plain data that describes an API endpoint by id, display name, HTTP method, relative path and
 * controller, as passed to IApiSecurity.
 */
namespace Telvorix.Core.Domain.Models
{
    public class ApiDescriptionViewModel
    {
        public int Id { get; set; }

        public string DisplayName { get; set; }

        public string HttpMethod { get; set; }

        public string RelativePath { get; set; }

        public string ControllerName { get; set; }

        public string OutLet { get; set; }

    }

}
