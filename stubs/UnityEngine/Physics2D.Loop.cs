// Stand-in for Unity's 2D physics step: the player loop's hook, called after every FixedUpdate (the rest of Physics2D is in its own file).
namespace UnityEngine
{
    public static partial class Physics2D
    {
        static partial void SimulateStep(float dt);

        internal static void Simulate(float dt) => SimulateStep(dt);
    }
}
