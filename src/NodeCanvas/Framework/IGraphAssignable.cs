/*
 * Lets a holder expose a nested Graph that can be read and replaced.
 */
namespace NodeCanvas.Framework
{
    public interface IGraphAssignable
    {
        Graph nestedGraph { get; set; }
    }
}
