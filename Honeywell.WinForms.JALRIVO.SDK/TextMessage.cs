namespace Honeywell.WinForms.JALRIVO.SDK
{    
    public class TextMessage
    {
        /// <summary>
        /// The struct is passed to native calls, so its layout must stay in step with the native
        /// definition.
        /// </summary>
        internal TextMessageStruct m_textStruct = new TextMessageStruct(0);

        public TextMessage()
        {
        }
        /// <summary>
        /// To retrieve the Text message.
        /// To set the Text message.
        /// </summary>
        public string message
        {
            // Only the first m_length bytes are turned into text, so message and length must be
            // kept consistent by the caller.
            get { return StringUtils.ByteArrayToString(m_textStruct.m_message, m_textStruct.m_length); }
            // Setting the message also sets length to its byte count, so the getter reads the new text.
            set
            {
                m_textStruct.m_message = StringUtils.StringToByteArray(value);
                m_textStruct.m_length = m_textStruct.m_message.Length;
            }
        }

        /// <summary>
        /// To retrieve the message length.
        /// To set the message length.
        /// </summary>
        public int length
        {
            get { return m_textStruct.m_length; }
            set { m_textStruct.m_length = value; }
        }
    }    
}
