// Stand-in for ParadoxNotion.Design (NodeCanvas editor attributes): src imports the namespace but
// applies none of its attributes, so the namespace is all there is to stand in for.
namespace ParadoxNotion.Design
{
}
