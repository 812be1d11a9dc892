/*
 * Number base for showing values: decimal or hexadecimal.
 */
namespace SentApi
{
   public enum Format
    {
        Dec,
        Hex
    }
}
