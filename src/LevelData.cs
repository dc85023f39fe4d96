/*
 * Per-level scene settings: banana transforms, a head-start target and flags for which hazards and
 * power-ups the level enables.
 */
using UnityEngine;

public class LevelData : MonoBehaviour
{
	public Transform[] Banana1Container;

	public Transform HeadStartTarget;

	public bool IsTutanBirdEnabled;

    #region MyModifications
    public bool IsStopFireEnabled;
    public bool IsStopSwingsEnabled;
    public bool IsExtraTimeEnabled;
    public bool VerticalEnabled = true;
    public bool IsStopSpearEnabled;
    public bool IsStopBatEnabled;
    #endregion

    public void EnableBananas(bool[] bananas)
	{
		// With 5 containers and 3 flags, only containers 0 to 2 change, and 3 and 4 keep their
		// state.
		int loopCount = Mathf.Min(Banana1Container.Length, bananas.Length);
		for(int i = 0; i < loopCount; i++)
		{
			Banana1Container[i].gameObject.SetActive(bananas[i]);
		}
	}

	public int BananaIndex(Transform banana)
	{
		for(int i = 0; i < Banana1Container.Length; i++)
		{
			GameObject go = Banana1Container[i].gameObject;

			// The banana matches when it is a container or a direct child of one. If nothing
			// matches, the result is -1.
			if(go == banana.gameObject || go == banana.parent.gameObject)
				return i;
		}
		return -1;
	}
}
