/*
 * Movement directions; the zero default is right, while zero itself is 4.
 */
namespace Quasaren.Common.Controller.Enums
{
    public enum Directions
    {
        right, left, up, down, zero
    };
}
