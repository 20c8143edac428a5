namespace TelriLia.Packets
{
    /// <summary>
    ///     A text message for one contact: its number and text, and whether it is to be sent or
    ///     has been sent
    /// </summary>
    public class SMSPacket
    {
        public virtual string ProfileRef { get; set; }

        public virtual bool SendMesage { get; set; }

        public virtual bool SentMesage { get; set; }

        public virtual string ContactName { get; set; }

        public virtual string PhoneNumber { get; set; }

        public string Message { get; set; }
    }
}
