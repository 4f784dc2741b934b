/*
 * Builds the quit-confirmation screen from the Quit entries in the language's gui text. The yes
 * button quits the application and the no button returns to the main screen. Both button labels
 * come from the first text of the matching prop. Navigation unloads this screen before calling the
 * injected load method.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using System.Linq;
public class ExitScreen : OptionsAbstract{
    public ExitScreen(ref Object[] guiAssets, ref Dictionary<string, int> guiNames, Canvas appCanvas, OptionsAbstract.LoadMethod loadmethod) : base(ref guiAssets, ref guiNames, appCanvas, loadmethod) {
    }

    public override void Load() {
        base.SetItemsOnScreen("Txt/gui" + appholderdata.languageName, "screen[@name='Quit']/control | screen[@name='Quit']/screenTitle");

        int buttonNoIndex = guiNames["prf_button_no"];

        Button bNo = activeItems[2].GetComponent<Button>();
        bNo.onClick.AddListener(delegate {
            this.GoToScreen("Main");
        });


        Button bYes = activeItems[1].GetComponent<Button>();
        bYes.onClick.AddListener(delegate {
            Application.Quit();
        });

        // FirstOrDefault yields null when no prop has that prefab name, so the yes and no props
        // must both exist or reading texts throws.
        this.ChangeText(activeItems[1].name + "/Text", this.guiProps.Where(e => e.prefabName == "prf_button_yes").FirstOrDefault().texts[0]);
        this.ChangeText(activeItems[2].name + "/Text", this.guiProps.Where(e => e.prefabName == "prf_button_no").FirstOrDefault().texts[0]);
    }

    public void GoToScreen(string screenName) {
        UnloadScreen();
        loadMethod(screenName);
    }

}
