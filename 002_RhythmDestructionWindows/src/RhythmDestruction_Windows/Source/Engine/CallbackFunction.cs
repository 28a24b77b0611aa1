/*
 * Declares a callback delegate that receives a single integer.
 */
namespace RhythmDestruction_Windows.Source.Engine
{
    public delegate void CallbackFunction(int x);
}
