
/*
 * An empty base class; ProjectObject in the Content namespace derives from it.
 */
namespace Connection
{
	public class ObjectBase
	{

	}
}
