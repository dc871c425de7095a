using Common.Label;

namespace SimplePackingDesktop.Controls
{
    /// <summary>
    /// What one batch run of Group mode prints: the portion label, the copies of each label and
    /// the labels still to print (counted down by the printing thread).
    /// </summary>
    class PrintingThreadParameters
    {
        public LabelTemplate LabelTemplate { get; set; }
        public int NumberOfCopies { get; set; }
        public int RequiredLabels { get; set; }
    }
}
