/*
 * PlayMaker action that logs one Vector2 variable's name and value to the PlayMaker log at the
 * chosen level, then finishes on the frame it enters. A variable set to None logs the text "None"
 * instead.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Debug)]
	[Tooltip("Logs the value of a Vector2 Variable in the PlayMaker Log Window.")]
	public class DebugVector2 : FsmStateAction
	{
		[Tooltip("Info, Warning, or Error.")]
		public LogLevel logLevel;
		
		[UIHint(UIHint.Variable)]
		[Tooltip("Prints the value of a Vector2 variable in the PlayMaker log window.")]
		public FsmVector2 vector2Variable;
		
		public override void Reset()
		{
			logLevel = LogLevel.Info;
			vector2Variable = null;
		}

		public override void OnEnter()
		{
			string debugString = "None";
			
			if (!vector2Variable.IsNone)
			{
				debugString = vector2Variable.Name + ": " + vector2Variable.Value;
			}

			ActionHelpers.DebugLog(Fsm, logLevel, debugString, false);
			
			Finish();
		}
	}
}
