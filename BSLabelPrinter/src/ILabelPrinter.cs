namespace BSLabelPrinter
{
    /// <summary>
    /// A label printer. Its ToString() names it in the printer list of the Settings screen.
    /// </summary>
    public interface ILabelPrinter
    {
        /// <summary>
        /// Stays the same across runs, so a stored id finds the printer again.
        /// </summary>
        string Id { get; }

        int Dpi { get; }

        /// <summary>
        /// Prints one label: rows × columns of pixels, 0xFF black, 0x00 white.
        /// </summary>
        void Print(byte[,] image);
    }
}
