/*
 * One page of Data together with a separate overall Total count, typed by TData.
 */
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class PaginatedResultVM<TData>
    {
        public int Total { get; set; }
        public IEnumerable<TData> Data { get; set; }
    }
}
