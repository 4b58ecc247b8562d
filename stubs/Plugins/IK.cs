// Stand-in for the inverse-kinematics plug-in component that creature prefabs may carry (headless: no pose solving).
// The game only looks it up and removes it.
public class IK : UnityEngine.MonoBehaviour
{
}
