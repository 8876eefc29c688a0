/*
 * Names the two directions one spin step can move a value.
 */
namespace Calsavex.NIS.Client.Controls
{
    public enum SpinDirection
    {
        Increment,
        Decrement
    }
}
