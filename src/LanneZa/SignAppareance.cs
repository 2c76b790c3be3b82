/*
 * Position, size, boolean flags and reason text for how a signature looks on a page.
 */
namespace SignHelper.LanneZa
{
    public class SignAppareance
    {
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool FlagCN { get; set; }
        public bool FlagEMail { get; set; }
        public bool FlagCF { get; set; }
        public bool FlagRole { get; set; }
        public bool FlagValid { get; set; }
        public bool FlagIssue { get; set; }
        public bool FlagTime { get; set; }
        public string Reason { get; set; }
        /// <summary>
        /// Page starts at -1, not 0, whenever it is not set.
        /// </summary>
        public int Page { get; set; } = -1;
    }

}
