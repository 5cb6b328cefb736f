namespace InventoryPlus.Library
{
    /// <summary>
    /// A file attached to a support mail: its content, name and the folder it came from.
    /// </summary>
    public class MailAttachment
    {
        public MailAttachment(byte[] data, string filename, string path)
        {
            Data = data;
            Filename = filename;
            Path = path;
        }

        public byte[] Data { get; private set; }
        public string Filename { get; private set; }
        public string Path { get; private set; }
    }
}
