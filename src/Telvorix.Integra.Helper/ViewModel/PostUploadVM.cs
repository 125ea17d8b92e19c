/*
 * Upload request body: a PostVM plus MaquinaGuid, serialized by Sender.Upload.
 */
using System;

namespace Telvorix.Integra.Helper.ViewModel
{
    public class PostUploadVM : PostVM
    {
        public PostUploadVM() : base()
        {
        }

        public Guid MaquinaGuid { get; set; }
    }
}
