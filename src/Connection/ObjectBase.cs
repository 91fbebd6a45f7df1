using DataSource;
using Mach.Serialization;
using Mach.Serialization.Json;

namespace Connection
{
	/// <summary>
	/// Declares no members and serves as a common base type, as for ProjectObject.
	/// </summary>
	public class ObjectBase
	{

	}
}
