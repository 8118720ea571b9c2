/*
 * Two currency values, with Euro as the default zero value.
 */
namespace TalraFen.ContentManager.Models
{
    public enum Currency
    {
        Euro,
        Dolar
    }
}
