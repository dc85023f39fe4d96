// Stand-in for the Spine runtime's Spine.Skeleton and Spine.Skin: the skin in use and the skeleton tint (no bones or slots are loaded).
namespace Spine
{
    public class Skin
    {
        public Skin(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class Skeleton
    {
        /// <summary>Tint of the whole skeleton.</summary>
        public float r = 1f, g = 1f, b = 1f, a = 1f;

        public Skin Skin { get; set; }

        public void SetSkin(string skinName)
        {
            Skin = skinName == null ? null : new Skin(skinName);
        }

        /// <summary>Bones and slots back to the setup pose; with no skeleton data there is nothing to reset.</summary>
        public void SetToSetupPose()
        {
            SetSlotsToSetupPose();
        }

        public void SetSlotsToSetupPose()
        {
        }
    }
}
