/*
 * Adjusts the size and font of the Text on the same object to PanLocManager.Instance's current
 * language when the component wakes. Awake caches QuadaLia.MoonBold and the Text component, then
 * calls LocalizeFont, which scales the existing size by a per-language percentage and may swap in
 * a language-specific font.
 */
namespace Assets.Scripts.Helpers
{
    using UnityEngine;
    using UnityEngine.UI;

    public class LocalizationHelper : MonoBehaviour
    {
        #region Variables
        private Font _moonFlower;

        private Text _text;
        #endregion

        #region MonoBehavior API

        /// <summary>
        /// The cached font and Text must be set before LocalizeFont runs, because it uses both.
        /// Assumes a Text component on the same GameObject.
        /// </summary>
        private void Awake()
        {
            _moonFlower = QuadaLia.MoonBold;
            _text = GetComponent<Text>();
            LocalizeFont();
        }

        void Start()
        {

        }
        #endregion

        #region Custem Methods
        /// <summary>
        /// Integer math multiplies before dividing and then truncates: size 30 at 80% gives 24, and
        /// size 25 at 65% gives 16. Languages not listed keep their size but still get the
        /// QuadaLia.MoonBold font. ru-MO changes only the size and keeps the current font.
        /// </summary>
        private void LocalizeFont()
        {
            string lang = PanLocManager.Instance.CurrentLanguage;
            // Language codes are compared exactly, so a code with a different case or region, such
            // as a plain ru, falls to the last branch.
            if (lang == "ko")
            {
                _text.fontSize = _text.fontSize * 80 / 100;
                _text.font = QuadaLia.ArialKorea;
            }

            else if (lang == "zh-CHS") //CHINA
            {
                _text.fontSize = _text.fontSize * 4 / 5;
                _text.font = QuadaLia.ArialChina;

            }

            else if (lang == "ru-MO")
            {
                _text.fontSize = _text.fontSize * 70 / 100;
            }

            else if (lang == "ja")
            {
                _text.fontSize = _text.fontSize * 65 / 100;
                _text.font = QuadaLia.ArialJapan;
            }

            else{
                // Each size here scales the current value. For example, 30 under de-DE becomes 30
                // × 95 / 100 = 28.
                if (lang == "de-DE")
                {
                    _text.fontSize = _text.fontSize * 95 / 100;
                }
                else if (lang == "tr")
                {
                    _text.fontSize = _text.fontSize * 92 / 100;
                }
                else if (lang == "fr-FR")
                {
                    _text.fontSize = _text.fontSize * 9 / 10;
                }
                else if (lang == "es")
                {
                    _text.fontSize = _text.fontSize * 85 / 100;
                }
                else if (lang == "it-IT")
                {
                    _text.fontSize = _text.fontSize * 90 / 100;
                }
                else if (lang == "pt-BR")
                {
                    _text.fontSize = _text.fontSize * 75 / 100;
                }


                _text.font = _moonFlower;
            }
        }
        #endregion
    }
}
