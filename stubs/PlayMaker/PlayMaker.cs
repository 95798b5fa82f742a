// Stand-in for PlayMaker (outside code, not here): an FSM host whose graphs are scene data. The host
// enters a state holding actions; events are recorded and printed; variables are made on first use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    Fsm fsm;
    public Fsm Fsm => fsm ?? (fsm = new Fsm { Owner = gameObject });
    public void SendEvent(string eventName) => Fsm.Event(eventName);
    void Update() => Fsm.Update();
}

namespace HutongGames.PlayMaker
{
    public class Fsm
    {
        readonly Dictionary<string, NamedVariable> variables = new Dictionary<string, NamedVariable>();
        List<FsmStateAction> actions = new List<FsmStateAction>();
        public GameObject Owner { get; set; }
        public readonly List<string> events = new List<string>();
        /// <summary>The scene's graphs, supplied by the host: what a state does on an event.</summary>
        public static Action<Fsm, string> graph;

        /// <summary>
        /// Unlike PlayMaker, where an event fires the matching transition of the active state, this
        /// stub only appends the name to events, logs it with the owner's name and hands it to the
        /// static graph delegate; while graph is null the event changes no state.
        /// </summary>
        public void Event(string eventName)
        {
            events.Add(eventName);
            Debug.Log(Owner.name + ": " + eventName);
            graph?.Invoke(this, eventName);
        }

        public FsmGameObject GetFsmGameObject(string name) => Variable<FsmGameObject>(name);
        public FsmFloat GetFsmFloat(string name) => Variable<FsmFloat>(name);
        public FsmVector2 GetFsmVector2(string name) => Variable<FsmVector2>(name);

        T Variable<T>(string name) where T : NamedVariable, new()
        {
            if (!variables.TryGetValue(name, out var v)) variables[name] = v = new T { Name = name };
            return (T)v;
        }

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault) =>
            ownerDefault == null || ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner ? Owner : ownerDefault.GameObject.Value;

        /// <summary>Leaves the current state (OnExit) and enters one holding these actions (OnEnter).</summary>
        public void EnterState(params FsmStateAction[] stateActions)
        {
            foreach (var a in actions) a.OnExit();
            actions = stateActions.ToList();
            foreach (var a in actions) { a.Fsm = this; a.Finished = false; }
            foreach (var a in actions) a.OnEnter();
        }

        internal void Update()
        {
            // Nothing follows once every action has finished: PlayMaker would then send FINISHED
            // to the state, and this stub sends no event.
            foreach (var a in actions.ToList()) if (!a.Finished) a.OnUpdate();
        }
    }

    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; internal set; }
        public bool Finished { get; internal set; }
        public void Finish() => Finished = true;
        public virtual void Reset() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnExit() { }

        /// <summary>A new action as the editor adds one: every Fsm* field made fresh, then Reset.</summary>
        public static FsmStateAction Create(Type type)
        {
            var action = (FsmStateAction)Activator.CreateInstance(type);
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (typeof(NamedVariable).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(FsmOwnerDefault))
                    f.SetValue(action, Activator.CreateInstance(f.FieldType));
            action.Reset();
            return action;
        }
    }

    public abstract class NamedVariable
    {
        public string Name { get; set; } = "";
        public bool IsNone { get; set; }
    }

    public class FsmVariable<T> : NamedVariable { public T Value { get; set; } }
    public class FsmString : FsmVariable<string> { public static implicit operator FsmString(string v) => new FsmString { Value = v }; }
    public class FsmBool : FsmVariable<bool> { public static implicit operator FsmBool(bool v) => new FsmBool { Value = v }; }
    public class FsmFloat : FsmVariable<float> { public static implicit operator FsmFloat(float v) => new FsmFloat { Value = v }; }
    public class FsmInt : FsmVariable<int> { public static implicit operator FsmInt(int v) => new FsmInt { Value = v }; }
    public class FsmGameObject : FsmVariable<GameObject> { public static implicit operator FsmGameObject(GameObject v) => new FsmGameObject { Value = v }; }
    public class FsmVector2 : FsmVariable<Vector2> { public static implicit operator FsmVector2(Vector2 v) => new FsmVector2 { Value = v }; }

    public enum OwnerDefaultOption { UseOwner, SpecifyGameObject }
    public class FsmOwnerDefault
    {
        public OwnerDefaultOption OwnerOption;
        public FsmGameObject GameObject = new FsmGameObject();
    }

    public enum LogLevel { Info, Warning, Error }

    public static class ActionHelpers
    {
        /// <summary>Draws an index with probability weight / sum of weights; -1 when they sum to zero.</summary>
        public static int GetRandomWeightedIndex(FsmFloat[] weights)
        {
            float total = weights.Sum(w => w.Value);
            float pick = UnityEngine.Random.Range(0f, total);
            for (int i = 0; i < weights.Length; i++)
            {
                if (weights[i].Value > 0f && pick < weights[i].Value) return i;
                pick -= weights[i].Value;
            }
            for (int i = weights.Length - 1; i >= 0; i--) if (weights[i].Value > 0f) return i;
            return -1;
        }

        /// <summary>
        /// sendToUnityLog is ignored here and every message goes to Debug.Log with the level as a
        /// prefix, whereas PlayMaker sends it to the Unity console only when that flag is set.
        /// </summary>
        public static void DebugLog(Fsm fsm, LogLevel logLevel, string text, bool sendToUnityLog = false) =>
            Debug.Log(logLevel + " " + fsm.Owner.name + ": " + text);
    }

    public enum ActionCategory { Debug, Vector2 }
    public enum UIHint { Variable }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category) { }
        public ActionCategoryAttribute(ActionCategory category) { }
    }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string text) { } }
    public class UIHintAttribute : Attribute { public UIHintAttribute(UIHint hint) { } }
    public class RequiredFieldAttribute : Attribute { }
    public class HasFloatSliderAttribute : Attribute { public HasFloatSliderAttribute(float min, float max) { } }
    public class CompoundArrayAttribute : Attribute { public CompoundArrayAttribute(string name, string firstArrayName, string secondArrayName) { } }
}
