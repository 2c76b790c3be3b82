/*
 * Holds the placement of a signature as position, size and page number.
 */
namespace SignHelper.Graphometric
{
    /// <summary>
    /// Rappresenta la collocazione di una firma grafica sulla tavoletta.
    /// </summary>
    public class GraphometricSignLayout
    {
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Page { get; set; }

        public void Unset()
        {
            this.Left = 0;
            this.Top = 0;
            this.Width = 0;
            this.Height = 0;
            this.Page = 0;
        }

        public bool IsSet
        {
            get
            {
                // The non-short-circuit & still requires all five values to be strictly positive.
                // After Unset() IsSet is false, and a layout with Left 0 on page 1 also counts as
                // unset.
                return Left > 0 & Top > 0 & Width > 0 & Height > 0 & Page > 0;
            }
        }
    }
}
