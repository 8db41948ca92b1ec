namespace ElvoNor.Models.Progress
{
    public interface IProgress
    {
        string Message { get; set; }
    }

    /// <summary>
    /// The status text that the progress overlays show.
    /// </summary>
    public class Progress : ModelBase, IProgress
    {
        private string _message;

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }
    }
}
