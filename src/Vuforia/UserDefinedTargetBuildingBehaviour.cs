/*
 * Declares no members; everything comes from UserDefinedTargetBuildingAbstractBehaviour.
 */
using UnityEngine;


namespace Vuforia
{
    public class UserDefinedTargetBuildingBehaviour : UserDefinedTargetBuildingAbstractBehaviour
    {
    }

} // namespace Vuforia
