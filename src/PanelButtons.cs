/*
 * Lays out the in-game HUD from two saved player settings: a corner index that places the coin
 * frame, pause button and attack-button panel, and an arrangement index that sizes the attack
 * panel and pins its final-attack and bomb buttons. Refresh runs on every enable and is public, so
 * it can be called again after the settings change. Each placement sets pivot, anchorMin and
 * anchorMax to the same point, so anchoredPosition becomes a pixel offset from that point. The
 * corner switch must run before the arrangement switch, because the panel is resized with whatever
 * anchors it holds at that moment.
 */
using UnityEngine;

public class PanelButtons : MonoBehaviour
{
    /// <summary>
    /// Cast from a stored integer, so declaration order is the stored value: 0 bottom-left, 1
    /// bottom-right, 2 top-left, 3 top-right. This is the same order
    /// PanelConfig.RefreshPanelPosition uses for its preview icon.
    /// </summary>
    private enum PANEL_POSITION 
    {
        BOTTOM_LEFT,
        BOTTOM_RIGHT,
        TOP_LEFT,
        TOP_RIGHT
    };
    /// <summary>
    /// Also cast from a stored integer from 0 to 3. PanelConfig.RefreshButtonPosition draws its
    /// preview in the same order; for example, 0 puts the final-attack icon at the top and the bomb
    /// icon at the bottom.
    /// </summary>
    private enum BUTTON_POSITION 
    {
        FA_UP_BOMB_DOWN,
        FA_DOWN_BOMB_UP,
        FA_LEFT_BOMB_RIGHT,
        FA_RIGHT_BOMB_LEFT,
    };
    private PANEL_POSITION panelPosition;
    public RectTransform panelCoinFrame;
    public RectTransform buttonPause;
    public RectTransform panelAttackButton;
    private BUTTON_POSITION buttonPosition;
    public RectTransform buttonFinalAttack;
    public RectTransform buttonBomb;

#region Unity CallBack

    /// <summary>
    /// Re-applies the layout each time the object becomes active, so a setting changed while it was
    /// hidden shows up on the next enable.
    /// </summary>
    private void OnEnable()
    {
        Refresh();
    }
#endregion Unity CallBack

#region Public Methods

    /// <summary>
    /// A stored value outside 0 to 3 matches no case in either switch, so the affected transforms
    /// stay where they were.
    /// </summary>
    public void Refresh()
    {
        panelPosition = (PANEL_POSITION) DataManager.instance.playerInfo.panelPosition;

        switch (panelPosition)
        {
            case PANEL_POSITION.BOTTOM_LEFT:
                // With the pivot and both anchors at the parent's top-left, (50, -50) puts the
                // frame's top-left corner 50 px right of and 50 px below the parent's top-left
                // corner.
                panelCoinFrame.pivot = new Vector2(0f, 1f);
                panelCoinFrame.anchorMin = new Vector2(0f, 1f);
                panelCoinFrame.anchorMax = new Vector2(0f, 1f);
                panelCoinFrame.anchoredPosition = new Vector2(50f, -50f);

                buttonPause.pivot = Vector2.one;
                buttonPause.anchorMin = Vector2.one;
                buttonPause.anchorMax = Vector2.one;
                buttonPause.anchoredPosition = new Vector2(-50f, -50f);

                panelAttackButton.pivot = Vector2.zero;
                panelAttackButton.anchorMin = Vector2.zero;
                panelAttackButton.anchorMax = Vector2.zero;
                panelAttackButton.anchoredPosition = new Vector2(50f, 80f);
                break;
            // Differs from BOTTOM_LEFT only in the attack panel, which moves to the bottom-right
            // corner with a -50 x offset.
            case PANEL_POSITION.BOTTOM_RIGHT:
                panelCoinFrame.pivot = new Vector2(0f, 1f);
                panelCoinFrame.anchorMin = new Vector2(0f, 1f);
                panelCoinFrame.anchorMax = new Vector2(0f, 1f);
                panelCoinFrame.anchoredPosition = new Vector2(50f, -50f);

                buttonPause.pivot = Vector2.one;
                buttonPause.anchorMin = Vector2.one;
                buttonPause.anchorMax = Vector2.one;
                buttonPause.anchoredPosition = new Vector2(-50f, -50f);

                panelAttackButton.pivot = new Vector2(1f, 0f);
                panelAttackButton.anchorMin = new Vector2(1f, 0f);
                panelAttackButton.anchorMax = new Vector2(1f, 0f);
                panelAttackButton.anchoredPosition = new Vector2(-50f,80f);
                break;
            // The top layouts move the coin frame and pause button to the bottom edge, with the
            // coin frame flush against it and the pause button 50 px up. They also put the attack
            // panel at the top, 80 px down.
            case PANEL_POSITION.TOP_LEFT:
                panelCoinFrame.pivot = Vector2.zero;
                panelCoinFrame.anchorMin = Vector2.zero;
                panelCoinFrame.anchorMax = Vector2.zero;
                panelCoinFrame.anchoredPosition = new Vector2(50f, 0f);

                buttonPause.pivot = new Vector2(1f, 0f);
                buttonPause.anchorMin = new Vector2(1f, 0f);
                buttonPause.anchorMax = new Vector2(1f, 0f);
                buttonPause.anchoredPosition = new Vector2(-50f,50f);

                panelAttackButton.pivot = new Vector2(0f, 1f);
                panelAttackButton.anchorMin = new Vector2(0f, 1f);
                panelAttackButton.anchorMax = new Vector2(0f, 1f);
                panelAttackButton.anchoredPosition = new Vector2(50f,-80f);
                break;
            case PANEL_POSITION.TOP_RIGHT:
                panelCoinFrame.pivot = Vector2.zero;
                panelCoinFrame.anchorMin = Vector2.zero;
                panelCoinFrame.anchorMax = Vector2.zero;
                panelCoinFrame.anchoredPosition = new Vector2(50f, 0f);

                buttonPause.pivot = new Vector2(1f, 0f);
                buttonPause.anchorMin = new Vector2(1f, 0f);
                buttonPause.anchorMax = new Vector2(1f, 0f);
                buttonPause.anchoredPosition = new Vector2(-50f,50f);

                panelAttackButton.pivot = Vector2.one;
                panelAttackButton.anchorMin = Vector2.one;
                panelAttackButton.anchorMax = Vector2.one;
                panelAttackButton.anchoredPosition = new Vector2(-50f,-80f);
                break;
        }

        // Runs after the corner switch because SetSizeWithCurrentAnchors uses the panel's current
        // anchors, which that switch has collapsed to one point. With collapsed anchors, the
        // requested size is the panel's full width and height.
        buttonPosition = (BUTTON_POSITION) DataManager.instance.playerInfo.buttonPosition;
        switch (buttonPosition)
        {
            case BUTTON_POSITION.FA_UP_BOMB_DOWN:
                // The vertical arrangements make the panel 250 wide by 540 tall; the horizontal
                // ones below flip this to 540 by 250.
                panelAttackButton.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 250f);
                panelAttackButton.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 540f);

                // Both buttons sit flush, with zero offset, against the parent's left edge: the
                // final-attack button at the top corner and the bomb at the bottom corner.
                buttonFinalAttack.pivot = new Vector2(0f,1f);
                buttonFinalAttack.anchorMin = new Vector2(0f,1f);
                buttonFinalAttack.anchorMax = new Vector2(0f,1f);
                buttonFinalAttack.anchoredPosition = new Vector2(0f,0f);

                buttonBomb.pivot = Vector2.zero;
                buttonBomb.anchorMin = Vector2.zero;
                buttonBomb.anchorMax = Vector2.zero;
                buttonBomb.anchoredPosition = Vector2.zero;
                break;
            case BUTTON_POSITION.FA_DOWN_BOMB_UP:
                panelAttackButton.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 250f);
                panelAttackButton.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 540f);

                buttonFinalAttack.pivot = Vector2.zero;
                buttonFinalAttack.anchorMin = Vector2.zero;
                buttonFinalAttack.anchorMax = Vector2.zero;
                buttonFinalAttack.anchoredPosition = Vector2.zero;    

                buttonBomb.pivot = new Vector2(0f,1f);
                buttonBomb.anchorMin = new Vector2(0f,1f);
                buttonBomb.anchorMax = new Vector2(0f,1f);
                buttonBomb.anchoredPosition = Vector2.zero;
                break;
            case BUTTON_POSITION.FA_LEFT_BOMB_RIGHT:
                panelAttackButton.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 540f);
                panelAttackButton.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 250f);

                buttonFinalAttack.pivot = Vector2.zero;
                buttonFinalAttack.anchorMin = Vector2.zero;
                buttonFinalAttack.anchorMax = Vector2.zero;
                buttonFinalAttack.anchoredPosition = Vector2.zero;

                // In this side-by-side layout both buttons sit on the bottom edge, with the
                // final-attack button at the left corner and the bomb at the right.
                buttonBomb.pivot = new Vector2(1f,0f);
                buttonBomb.anchorMin = new Vector2(1f,0f);
                buttonBomb.anchorMax = new Vector2(1f,0f);
                buttonBomb.anchoredPosition = Vector2.zero;
                break;
            case BUTTON_POSITION.FA_RIGHT_BOMB_LEFT:
                panelAttackButton.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 540f);
                panelAttackButton.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 250f);

                buttonFinalAttack.pivot = new Vector2(1f,0f);
                buttonFinalAttack.anchorMin = new Vector2(1f,0f);
                buttonFinalAttack.anchorMax = new Vector2(1f,0f);
                buttonFinalAttack.anchoredPosition = Vector2.zero;

                buttonBomb.pivot = Vector2.zero;
                buttonBomb.anchorMin = Vector2.zero;
                buttonBomb.anchorMax = Vector2.zero;
                buttonBomb.anchoredPosition = Vector2.zero;
                break;
        }
    }
#endregion Public Methods
}
