/*
 * Sizes the power-up bar to the screen. On each enable it derives a square cell width from the
 * canvas reference height, the screen aspect ratio and a width fraction, and stores it in the
 * static CellWidth. It then applies that width to the grid cells, the bar heights and the icons.
 * It also hides the power-up buttons while an information pop-up opens, and shows them again once
 * no pop-up is current.
 */
using Assets.Scripts;
using Assets.Scripts.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class PowerupContainerPositionInitializer : MonoBehaviour {

    [SerializeField] GridLayoutGroup gridLayout;
    [SerializeField] CanvasScaler rootCanvas;
    [SerializeField] float cellIconRate = 0.95f;
    [SerializeField] float containerPerWidth = 0.11f;

    public static float CellWidth = 120f;

    void Awake()
    {
        QuadaLia.Instance.UiController.InformationWindowClosed += UiController_InformationWindowClosed;
        QuadaLia.Instance.UiController.InformationWindowOpened += UiController_InformationWindowOpened;
    }

    void OnEnable()
    {
        var rat = (float)Screen.width / (float)Screen.height;
        // For example, a reference height of 1080 on a 1920x1080 screen gives 1080 × 1.778 × 0.11
        // ≈ 211.2, which is 11% of the width scaled to the reference height.
        CellWidth = rootCanvas.referenceResolution.y * rat * containerPerWidth;
        Reset(CellWidth);
    }
    
    void UiController_InformationWindowOpened(QuadaLiaInformationPopUpTypes quadaLiaInformationPopUpType)
    {
        if (QuadaLia.Instance.UiController.PowerUpButtons.gameObject.activeInHierarchy)
            QuadaLia.Instance.UiController.HidePowerups();
    }

    void UiController_InformationWindowClosed(QuadaLiaInformationPopUpTypes quadaLiaInformationPopUpType)
    {
        if (QuadaLia.Instance.UiController.CurrentQuadaLiaInformationPopUpType == QuadaLiaInformationPopUpTypes.None)
            QuadaLia.Instance.UiController.ShowPowerups();
    }

    void Reset(float size)
    {
        gridLayout.cellSize = new Vector2(size, size);
        ((RectTransform)transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);
        ((RectTransform)gridLayout.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);

        foreach (Transform child in gridLayout.transform)
        {
            var entry = child.GetComponent<Assets.Scripts.PowerUp.PowerUpEntry>();
            if(entry != null)
            {
                var img = entry.Icon;
                var fitter = img.GetComponent<AspectRatioFitter>();
                if(fitter != null)
                {
                    // Only the axis that drives the fitter is set, to cellIconRate of the cell
                    // (211.2 × 0.95 ≈ 200.6), and the fitter derives the other axis. Icons without
                    // a fitter keep their size.
                    if (fitter.aspectMode == AspectRatioFitter.AspectMode.WidthControlsHeight)
                        img.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size * cellIconRate);
                    else if (fitter.aspectMode == AspectRatioFitter.AspectMode.HeightControlsWidth)
                        img.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size * cellIconRate);
                }
            }
        }
    }
}
