/*
 * Lists the Recent and Like orderings, with Max taking the final value 2.
 */
namespace RatingBoard
{
    public enum Order
    {
        Recent = 0,
        Like = 1,
        Max = 2
    }
}
