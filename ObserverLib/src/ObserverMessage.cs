namespace ObserverLib
{
    /// <summary>
    /// A message sent by an Observable to its observers: the object it is about, a text and the
    /// object that sent it.
    /// </summary>
    public class ObserverMessage
    {
        public ObserverMessage(object value, string text, object sender)
        {
            Value = value;
            Text = text;
            Sender = sender;
        }

        /// <summary>
        /// The object the message is about (an experiment, a run ...); may be null.
        /// </summary>
        public object Value { get; private set; }

        public string Text { get; private set; }

        public object Sender { get; private set; }
    }
}
