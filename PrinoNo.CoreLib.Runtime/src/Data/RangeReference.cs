/*
 * Mutable pair of a start index and an element count.
 */
namespace PrinoNo.CoreLib.Runtime.Data
{
  public class RangeReference
  {
    public int Start;
    public int Count;
  }
}
