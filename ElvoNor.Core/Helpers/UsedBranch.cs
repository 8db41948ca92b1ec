/*
 * Assembly-level attribute holding a branch name; an empty string becomes "Development", while
 * null is kept as null.
 */
namespace ElvoNor.Core.Helpers
{
    [System.AttributeUsage(System.AttributeTargets.Assembly)]
    public class UsedBranch : System.Attribute
    {
        public string Value { get; set; }

        public UsedBranch(string value)
        {
            Value = value == "" ? "Development" : value;
        }
    }
}
