/*
 * Binds a component to GameEvent assets through entries, each naming an event, a UnityEvent
 * receiver, a delay and conditions. OnEnable registers with every entry's event and indexes the
 * entries by event in listenList. When an event calls OnEventRaised, CanExecute checks the
 * matching entry's state, then its source filter, then the tracked raise count; the entry then
 * runs in a coroutine that waits out its delay and invokes its receiver. A saveable listener
 * writes the names of the events it still listens to into PlayerPrefs, and on load it drops the
 * events missing from that list.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace polymorphic
{
    public class EventListener : SerializedMonoBehaviour
    {

        /// <summary>
        /// entries drives registration in OnEnable/OnDisable; OnEnable also puts each entry in
        /// listenList, where OnEventRaised looks events up.
        /// </summary>
        [SerializeField, ListDrawerSettings(HideAddButton = true, HideRemoveButton = true)]
        private List<EventListenerEntry> entries = new List<EventListenerEntry>();

        /// <summary>
        /// Maps each listened event to its entry. OnEventRaised warns about and ignores any event
        /// missing here, and Save writes its keys.
        /// </summary>
        [SerializeField]
        Dictionary<GameEvent, EventListenerEntry> listenList = new Dictionary<GameEvent, EventListenerEntry>();
        public Dictionary<GameEvent, EventListenerEntry> ListenList => listenList;

        /// <summary>
        /// saveable turns on the save and load hooks; saveID is the PlayerPrefs key that both of
        /// them use.
        /// </summary>
        [SerializeField]
        bool saveable, showInternal;
        [SerializeField]
        string saveID;

        /// <summary>
        /// Serialized, so the event whose receiver ran most recently shows in the inspector.
        /// </summary>
        [SerializeField]
        GameEvent lastEvent;

        /// <summary>
        /// Returns false at the first event that appears in two entries; two entries with no event
        /// assigned also count as duplicates.
        /// </summary>
        bool ValidateList()
        {
            var eventsChecked = new List<GameEvent>();

            foreach (var entry in entries)
            {
                // Check if duplicate event exists
                if (eventsChecked.Contains(entry.listenEvent))
                {
                    return false;
                }

                eventsChecked.Add(entry.listenEvent);
            }

            return true;
        }

        private void OnEnable()
        {
            // Duplicates only cause a warning: the loop below still registers each entry, and the
            // later duplicate overwrites the earlier one in listenList.
            if (!ValidateList()) { Log.Warning(this, "Event list contains duplicate events"); }

            foreach (var item in entries)
            {
                if (item.listenEvent != null)
                {
                    // Register events and receivers
                    item.listenEvent.RegisterListener(this);
                    // Indexer assignment rather than Add, because listenList isn't cleared on
                    // disable and Add would throw on a key left from the last enable.
                    listenList[item.listenEvent] = item;
                }
                else
                {
                    Log.Warning(this, "Event list contains null events");
                }

            }

            // Save hooks are added on every enable, as OnDisable removes them.
            if (saveable)
            {
                // GameManager.Main must already exist when a saveable listener is enabled.
                GameManager.Main.Saver.OnSaveGame += Save;
                GameManager.Main.Level.OnLoadGame += Load;
            }
        }

        private void OnDisable()
        {
            // Unregisters from each event but leaves listenList as it is, so the index survives
            // until the next OnEnable.
            foreach (var item in entries)
            {
                // The bool conversion uses Unity's object test, so an unassigned or destroyed
                // event is skipped.
                if (item.listenEvent)
                {
                    item.listenEvent.UnregisterListener(this);
                }
            }

            if (saveable)
            {
                GameManager.Main.Saver.OnSaveGame -= Save;
                GameManager.Main.Level.OnLoadGame -= Load;
            }
        }

        /// <summary>
        /// Stores the names of the events still listened to, joined by ";", under saveID.
        /// </summary>
        void Save()
        {
            var names = new List<string>();
            foreach (var g in listenList.Keys)
            {
                names.Add(g.name);
            }
            // For example, listening to events named A and B stores the string "A;B".
            PlayerPrefs.SetString(saveID, string.Join(";", names));
        }

        /// <summary>
        /// Stops listening to the events that were no longer listened to when the game was saved.
        /// </summary>
        void Load()
        {
            // If nothing is stored under saveID, the current listen list is kept unchanged.
            if (!PlayerPrefs.HasKey(saveID))
            {
                return;
            }

            var saved = new List<string>(PlayerPrefs.GetString(saveID).Split(';'));
            // Iterates a copy of the keys, because RemoveEventFromListener changes listenList and
            // enumerating the dictionary itself would fail.
            foreach (var g in new List<GameEvent>(listenList.Keys))
            {
                // Matches by asset name, so events that share a name are kept or removed together.
                if (!saved.Contains(g.name))
                {
                    RemoveEventFromListener(g);
                }
            }
        }

        public void OnEventRaised(GameEvent g, ObjectDataSO source, EventOptions options)
        {
            // Calls that arrive while the component or its GameObject is inactive are dropped,
            // since StartCoroutine can't run there.
            if (!isActiveAndEnabled)
            {
                return;
            }

            if (listenList.ContainsKey(g))
            {
                if (CanExecute(listenList[g], source, options))
                {
                    StartCoroutine(Execute(listenList[g], g, source, options));
                }
                else
                {
                    Log.Info(this, $"Received event {g.name}, but the execution conditions were not met",
                        Log.Source.Listener);
                }

            }
            else
            {
                // Reached when an event holds this listener but has no entry here.
                Log.Warning(this, $"{g.name} is calling this listener but is not in the listen list");
            }

        }

        /// <summary>
        /// Invokes the receiver with the options object the event passed. Events reuse one options
        /// object, so after a delay the receiver sees whatever that object holds at that moment.
        /// </summary>
        IEnumerator Execute(EventListenerEntry target, GameEvent g, ObjectDataSO source, EventOptions options)
        {
            Log.Info(this, $"Responded to event {g.name}", Log.Source.Listener);

            var delayStr = "";
            // A delay of zero or less skips the wait, so the receiver runs within the same call as
            // the raise.
            if (target.delay > 0)
            {
                delayStr = $"after {target.delay}s delay";
                yield return new WaitForSeconds(target.delay);
            }

            // Only persistent, inspector-assigned handlers are counted and logged; handlers added
            // in code are still invoked but not listed.
            for (int i = 0; i < target.receiver.GetPersistentEventCount(); i++)
            {
                Log.Info(this, $"Executing {target.receiver.GetPersistentTarget(i)} - {target.receiver.GetPersistentMethodName(i)} {delayStr}",
                   Log.Source.Logic);
            }

            // Stored so a receiver can call RemoveThisEventFromListener for the event that
            // triggered it, also when another event was raised during the delay.
            lastEvent = g;
            target.receiver.Invoke(g, source, options);
        }

        /// <summary>
        /// Active and Off override every check; any other state goes through the source filter,
        /// then the count condition.
        /// </summary>
        bool CanExecute(EventListenerEntry entry, ObjectDataSO source, EventOptions options)
        {
            if (entry.state == EventListenerEntryState.Active)
            {
                return true;
            }
            else if (entry.state == EventListenerEntryState.Off)
            {
                return false;
            }

            // Check filter condition
            switch (entry.filterCondition)
            {

                case EventFilterState.None:
                    break;
                case EventFilterState.IsFrom:
                    // An event raised without a source is rejected like any other source not listed.
                    if (!entry.filterSources.Contains(source))
                    {
                        Log.Warning(this, $"Does not contain {(source ? source.name : "no source")}");
                        return false;
                    }
                    break;
                case EventFilterState.IsNotFrom:
                    // IsNotFrom rejects only the listed sources, so an event raised without a
                    // source passes unless null is in the list.
                    if (entry.filterSources.Contains(source))
                    {
                        return false;
                    }
                    break;
                default:
                    break;
            }

            // Check condition
            if (entry.condition != ActionCondition.None)
            {
                // Without a condition event the count can't be read, so the entry doesn't run.
                if (!entry.conditionEvent)
                {
                    Log.Error(this, "No condition event defined, cannot evaluate");
                    return false;
                }

                // The count comes from the game-wide tracker, which GameEvent.Execute updates
                // through SetEventRaised after each raise.
                var count = GameManager.Main.EventTracker.GetEventCount(entry.conditionEvent);

                // Example with conditionCount 2: LessThan passes for counts 0 and 1, MoreThan
                // passes from 3, IsEqual only at 2, and IsNotEqual at every count except 2.
                switch (entry.condition)
                {
                    case ActionCondition.None:
                        break;
                    case ActionCondition.Raised:
                        if (count == 0) { return false; }
                        break;
                    case ActionCondition.NotRaised:
                        if (count > 0) { return false; }
                        break;
                    case ActionCondition.IsEqual:
                        if (count != entry.conditionCount) { return false; }
                        break;
                    case ActionCondition.IsNotEqual:
                        if (count == entry.conditionCount) { return false; }
                        break;
                    case ActionCondition.LessThan:
                        if (count >= entry.conditionCount) { return false; }
                        break;
                    case ActionCondition.MoreThan:
                        if (count <= entry.conditionCount) { return false; }
                        break;
                    default:
                        break;
                }
            }

            return true;
        }

        #region Public
        /// <summary>
        /// Adds an empty entry for the event: its state is the enum's default. It joins entries, so
        /// OnDisable unregisters it and OnEnable registers it again.
        /// </summary>
        public void AddEventToListener(GameEvent g)
        {
            // An event that is already listened to is ignored, so this listener is never
            // registered twice through this method.
            if (!listenList.ContainsKey(g))
            {
                var entry = new EventListenerEntry { listenEvent = g };
                entries.Add(entry);
                listenList.Add(g, entry);

                g.RegisterListener(this);
            }
        }

        public void RemoveEventFromListener(GameEvent g)
        {
            // erases the whole displayed entry
            if (listenList.ContainsKey(g))
            {
                // Unregisters first, then removes the index and the first entry with that event.
                // The return ends the foreach right after the list changes.
                g.UnregisterListener(this);
                listenList.Remove(g);

                foreach (var item in entries)
                {
                    if (item.listenEvent == g)
                    {
                        entries.Remove(item);
                        return;
                    }
                }
            }
        }

        public void RemoveThisEventFromListener()
        {
            RemoveEventFromListener(lastEvent);
        }

        /// <summary>
        /// Only logs, so it can serve as a receiver to check that an entry fires.
        /// </summary>
        public void TestReceive(GameEvent g, ObjectDataSO source, EventOptions options)
        {
            Log.Info(this, $"Received event {g.name}", Log.Source.Listener);
        }
        #endregion
    }

    /// <summary>
    /// One row of a listener: the event it listens to, the receiver to invoke, and the delay, count
    /// condition and source filter that CanExecute and Execute apply.
    /// </summary>
    [Serializable]
    public class EventListenerEntry
    {
        public EventListenerEntryState state;

        public GameEvent listenEvent;

        [TextArea, SerializeField]
        string note;

        public EventReceiver receiver = new EventReceiver();

        /// <summary>
        /// Builds a label such as "Door - 2s delay" from the event name and the delay, or a warning
        /// text when no event is set.
        /// </summary>
        private string Title
        {
            get
            {
                string title;

                if (listenEvent == null) { title = "No event assigned!"; }
                else
                {
                    string delayStr = delay > 0 ? $" - {delay}s delay" : ""; // Intentionally left whitespace for consistency
                    title = listenEvent.name + delayStr;
                }

                return title;
            }

        }

        private string Note
        {
            get
            {
                if (note == null || note.Length == 0) { return "Note"; }

                // A 100-character note becomes its first 57 characters plus "...", which is 60
                // characters in all.
                int maxLength = 60;
                if (note.Length > maxLength)
                {
                    return note.Substring(0, Mathf.Min(note.Length, maxLength - 3)) + "...";
                }

                return note;
            }
        }

        #region Delegate
        /// <summary>
        /// Seconds that Execute waits before it invokes the receiver.
        /// </summary>
        [Header("Delegation")]
        public float delay;
        #endregion

        #region Condition

        /// <summary>
        /// The tracked raise count of conditionEvent is compared with conditionCount in the way
        /// condition selects.
        /// </summary>
        [Header("Conditions")]
        public ActionCondition condition;
        public GameEvent conditionEvent;
        public int conditionCount;

        #endregion

        #region Filter

        /// <summary>
        /// Compared with the source the event passes; filterCondition decides whether a match is
        /// required or forbidden.
        /// </summary>
        [Header("Filters")]
        public List<ObjectDataSO> filterSources = new List<ObjectDataSO>();
        public EventFilterState filterCondition;

        #endregion
    }

}
