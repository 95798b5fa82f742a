/*
 * PlayMaker action that moves the owner a fixed distance each frame straight toward a target
 * object. It sets the owner's z rotation to the travel direction, or flips it by 180 degrees when
 * isReversed is set. It never finishes on its own.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory("SonnaBanana")]
public class MoveConstantSpeed : FsmStateAction
{
    public FsmOwnerDefault moveObject;
    public FsmGameObject targetObject;
    public FsmFloat speed;
	public FsmBool isReversed;

    private GameObject go;
    private float x;
    private float y;
    private float angle;
    private float angle_rate;
    private float timer;

    private float rad;
    private float radToDeg;
    private const float PI = 3.14159265f;

	public override void OnEnter() {
		go = base.Fsm.GetOwnerDefaultTarget(moveObject);
        x = go.transform.position.x;
        y = go.transform.position.y;
    }

    public override void OnUpdate() {
        x = go.transform.position.x;
        y = go.transform.position.y;

        timer += Time.unscaledDeltaTime;

        angle = GetMyShipAngle(x, y);
        // GetMyShipAngle returns turns from -0.5 to 0.5, and times 2π gives radians. E.g. a target
        // straight above gives 0.25 turns, π/2 radians, and a step of +speed in y.
        rad = angle * PI * 2;

        // speed is a distance per frame; it is not scaled by frame time.
        x += speed.Value * Mathf.Cos(rad);
        y += speed.Value * Mathf.Sin(rad);

		radToDeg = isReversed.Value ? rad * Mathf.Rad2Deg + 180 : rad * Mathf.Rad2Deg;
		go.transform.eulerAngles = new Vector3(go.transform.eulerAngles.x, go.transform.eulerAngles.y, radToDeg);
		go.transform.position = new Vector2(x, y);
	}

    public float GetMyShipAngle(float x, float y) {
        Vector3 to = targetObject.Value.transform.position;
        return Mathf.Atan2(to.y - y, to.x - x) / PI / 2;
    }
}
