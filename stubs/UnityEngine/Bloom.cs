// Stand-in for the Standard Assets image effect Bloom (a global-namespace camera script in the
// engine's assets, not project code); headless it draws nothing, and only enabled is used.
public class Bloom : UnityEngine.MonoBehaviour { }
