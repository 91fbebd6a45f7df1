/*
 * Declares an empty ProjectObject in Connection.Content that derives from ObjectBase.
 */
using Experience;
using Targets;

namespace Connection
{
	namespace Content
	{
		public class ProjectObject : ObjectBase
		{

		}
	}
}
