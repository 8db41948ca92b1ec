using System.Text;

namespace PBOOperations
{
    /// <summary>
    /// A name and value pair of the properties block that follows the signature entry.
    /// </summary>
    public class PBOFileProperty
    {
        private string _PropertyName;
        private string _PropertyValue;

        public PBOFileProperty(string PropertyName, string PropertyValue)
        {
            _PropertyName = PropertyName;
            _PropertyValue = PropertyValue;
        }

        public string PropertyName { get { return _PropertyName; } }
        public string PropertyValue { get { return _PropertyValue; } }

        /// <summary>
        /// An empty name would read as the end of the block, so such a property is not written.
        /// </summary>
        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(_PropertyName); }
        }

        /// <summary>
        /// Both strings' bytes and their two terminators.
        /// </summary>
        public int GetSize()
        {
            return Encoding.Default.GetByteCount(_PropertyName) + Encoding.Default.GetByteCount(_PropertyValue) + 2;
        }
    }
}
