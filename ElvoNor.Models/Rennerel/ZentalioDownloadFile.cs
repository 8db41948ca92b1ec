namespace ElvoNor.Models.Rennerel
{
    /// <summary>
    /// One entry of the store's download list, named as the store's JSON names it.
    /// </summary>
    public class ZentalioDownloadFile
    {
        public string fullName { get; set; }
    }
}
