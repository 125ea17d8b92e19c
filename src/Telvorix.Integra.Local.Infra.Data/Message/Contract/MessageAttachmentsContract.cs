namespace Telvorix.Integra.Local.Infra.Data.Message.Contract
{
    /// <summary>
    /// Anexos de uma mensagem gravados junto do documento: o dado fica no anexo "data.bin"
    /// (o MessageSerializeContractResolver renomeia "attachment_name" para "data.bin").
    /// </summary>
    internal class MessageAttachmentsContract
    {
        public MessageAttachmentsContract(byte[] data)
        {
            Attachment_name = new MessageAttachmentContract(data);
        }

        public MessageAttachmentContract Attachment_name { get; }
    }

    internal class MessageAttachmentContract
    {
        public MessageAttachmentContract(byte[] data)
        {
            Data = data;
        }

        public string Content_type => "application/octet-stream";

        public byte[] Data { get; }
    }
}
