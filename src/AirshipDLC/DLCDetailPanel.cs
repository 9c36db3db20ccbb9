/*
 * Shows one DLC entry: a localized name looked up from the DLC's app id, an icon sprite, and which
 * of two marker objects is visible for its install state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

namespace AirshipDLC
{
    public class DLCDetailPanel : MonoBehaviour
    {
        private const string DLC_LOC_KEY = "dlc_name_{0}";
 

        [SerializeField] private Image dlcImage;
        [SerializeField] private TextMeshProUGUI dlcName;
        [SerializeField] private GameObject installedObject;
        [SerializeField] private GameObject notInstalledObject;


        public void SetDLCNameByAppId(string appid)
        {
            // The key is the app id inserted into the format, so app id 100 gives "dlc_name_100".
            string loc_key = string.Format(DLC_LOC_KEY, appid);
            dlcName.text = LocalizationManager.Inst.GetLocalizedValue(loc_key);
        }

        public void SetDLCSprite(Sprite sprite)
        {
            dlcImage.sprite = sprite;
        }

        public void SetIsInstalled(bool isInstalled)
        {
            // Either marker may be left unassigned; only the objects that are set get toggled, and
            // they are always set to opposite states.
            if (notInstalledObject != null)
            {
                notInstalledObject.SetActive(!isInstalled);
            }

            if (installedObject != null)
            {
                installedObject.SetActive(isInstalled);
            }

        }
    }
}
