namespace Common.Utilities
{
    /// <summary>
    /// Stand-in: the registration cipher and its key are not part of this source, so nothing is
    /// decrypted and no registration file or key is ever accepted; support stays unregistered.
    /// </summary>
    public static class EncryptionHelper
    {
        public static string Decrypt(string encryptedText)
        {
            return null;
        }
    }
}
