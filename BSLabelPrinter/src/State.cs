namespace BSLabelPrinter
{
    /// <summary>
    /// Printer states carried by a print error and shown as "PS_" and the number.
    /// </summary>
    public enum State
    {
        Print_InvalidCodeLength
    }
}
