/*
 * Wraps a Result under data, beside a separate success flag.
 */
namespace Telvorix.AnalirLight.Data.Models
{
    public class ApiResponse<TValue>
    {
        public bool success { get; set; }
        public Result<TValue> data { get; set; }
    }
}
