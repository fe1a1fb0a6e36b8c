/*
 * Plot-point action that waits for an UpgradeCostumeDialog through ScreenManager.WaitForDialog,
 * then places the floating finger on that dialog's upgradeButton with the offset, state and flip
 * from FloatingFingerPlotPointAction. Unlike the other finger actions it has no dim-screen branch
 * and no serialized data of its own.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Upgrade Costume Button")]
    public class ShowFingerOnUpgradeCostumeButton : FloatingFingerPlotPointAction
    {
        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            UpgradeCostumeDialog parentDialog = null;
            ScreenManager.instance.WaitForDialog<UpgradeCostumeDialog>((UpgradeCostumeDialog dialog) => parentDialog = dialog );

            yield return new WaitUntil(() => parentDialog != null);

            FloatingFinger floatingFingerScript = FloatingFinger.GetOrCreateFloatingFinger();
            floatingFingerScript.Setup(parentDialog.upgradeButton.transform, new Vector2(_x, _y), _fingerState, _flip);
        }
    }
}
