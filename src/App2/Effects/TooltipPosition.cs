/*
 * Four tooltip placements, one per side, with explicit values 0 to 3.
 */
namespace App2.Effects
{
    public enum TooltipPosition
    {
        Top = 0,
        Bottom = 1,
        Left = 2,
        Right = 3,
    }
}
