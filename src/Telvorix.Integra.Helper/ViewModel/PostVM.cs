/*
 * Request body for Sender.Download and base of PostUploadVM, holding Numerocol and its items.
 */
using System.Collections.Generic;

namespace Telvorix.Integra.Helper.ViewModel
{
    public class PostVM
    {
        public PostVM()
        {
        }

        public string Numerocol { get; set; }
        public IEnumerable<PostItemVM> Posts { get; set; }
    }
}
