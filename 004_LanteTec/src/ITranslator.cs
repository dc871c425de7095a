/*
 * Shared contract that turns a 2-D pixel grid and a dpi into printer bytes.
 */
namespace LanteTec
{
    public interface ITranslator
    {
        byte[] TranslateImage(byte[,] source, int dpi);
    }

}
