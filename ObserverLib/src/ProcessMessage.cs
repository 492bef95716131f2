namespace ObserverLib
{
    /// <summary>
    /// Progress of a pipeline. A message built without a percentage is the one that ends the
    /// pipeline: it is Done at 100. A message with a percentage is not Done unless Done is set.
    /// The percentage is passed on as given (the callers use 0..100 or 0..1).
    /// </summary>
    public class ProcessMessage : ObserverMessage
    {
        public ProcessMessage(object value, string text, object sender)
            : base(value, text, sender)
        {
            Percentage = 100;
            Done = true;
        }

        public ProcessMessage(object value, string text, object sender, double percentage)
            : base(value, text, sender)
        {
            Percentage = percentage;
            Done = false;
        }

        public double Percentage { get; private set; }

        public bool Done { get; set; }
    }
}
