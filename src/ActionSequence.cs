/*
 * Plays an ordered list of steps as one Unity coroutine. Each step may be gated on how often a
 * tracked game event has been raised, then waits its own delay, then invokes its actions. Play
 * starts a run; at the end of a run the coroutine either starts a fresh run a frame later or calls
 * Stop. The isPlaying flag, the stored coroutine reference and the run counter are shared by Play,
 * Stop and the looping logic. Stop resets the counter, so the next Play begins a new loop count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace polymorphic {
	[System.Serializable]
	public class ActionSequenceStep {
		/// <summary>
		/// An empty label gives "Sequence Step", while label "Door" with delay 2 gives "Door - 2s
		/// delay".
		/// </summary>
		private string Title => label.Length == 0 ? "Sequence Step" : label + (delay > 0f ? $" - {delay}s delay" : "");

		public string label = "";
		public float delay;
		public ActionCondition condition;
		public GameEvent gameEvent;
		public int count;
		public EventStep actions;

		public ActionSequenceStep()	{

		}
	}


	public class ActionSequence : MonoBehaviour {
		[SerializeField]
		bool playOnStart = false;
		[SerializeField][Tooltip("Should the action sequence loop?")]
		bool loop = false;
		[SerializeField][Tooltip("How many times should the sequence loop? Will loop forever if set to 0")]
		int loopTimes = 0;
		[SerializeField]
		bool isPlaying = false;
		[SerializeField]
		int timesHasPlayed = 0;
		[SerializeField]
		bool log = true;

		public List<ActionSequenceStep> actionList = new List<ActionSequenceStep>();

		IEnumerator actionSequenceCoroutine;

		void Start()	{
			if (playOnStart)		Play();
		}

		void OnValidate()	{
			if (loopTimes < 0)		loopTimes = 0;
		}

		public void Play()	{
			if (isPlaying == false) {
				actionSequenceCoroutine = Sequence();
				isPlaying = true;
				StartCoroutine(actionSequenceCoroutine);
				Log.Info(this, "Sequence started", Log.Source.Logic);
			}
		}

		public void Stop()	{
			if (isPlaying) {
				StopCoroutine(actionSequenceCoroutine);
				isPlaying = false;
				timesHasPlayed = 0;
				actionSequenceCoroutine = null;
				Log.Info(this, "Sequence stopped", Log.Source.Logic);
			}
		}

		public void ToggleSequence() {
			if (isPlaying)			Stop();
			else					Play();
		}

		/// <summary>
		/// A step with condition None passes without looking at its event. Any other condition
		/// needs an event and compares its raise count, for example LessThan with count 3 fails
		/// once the event has been raised 3 times.
		/// </summary>
		bool CanFireStep(ActionSequenceStep step) {
			bool result = true;
			
			if (step.condition != ActionCondition.None) {				
				if (step.gameEvent == null) {
					Log.Warning(this, "Missing game event for ActionSequenceStep, cannot evaluate execute condition");
					return false;
				}

                int eventCount = GameManager.Main.EventTracker.GetEventCount(step.gameEvent);

                switch (step.condition) {
					case ActionCondition.Raised: if (eventCount == 0) result = false; break;
					case ActionCondition.NotRaised: if (eventCount > 0) result = false; break;
					case ActionCondition.IsEqual: if (eventCount != step.count) result = false; break;
					case ActionCondition.IsNotEqual: if (eventCount == step.count) result = false; break;
					case ActionCondition.LessThan: if (eventCount >= step.count) result = false; break;
					case ActionCondition.MoreThan: if (eventCount <= step.count) result = false; break;
					default: break;
				}
			}			

			return result;
		}

		/// <summary>
		/// Worked example: with loopTimes 2, runs end with timesHasPlayed 1 and then 2 and both
		/// loop, after the third run it is 3 and fails, so three runs play in all.
		/// </summary>
		bool CanLoop() {
			if (loop == false)
				return false;

			if (loopTimes == 0)		//Loop forever if set to 0 so always return true
				return true;

			if ((loopTimes >= 0) && (loopTimes >= timesHasPlayed))
				return true;

			return false;
		}

		IEnumerator Sequence() {
			for (int i = 0; i < actionList.Count; i++) {
				ActionSequenceStep currentStep = actionList[i];
				// The condition is checked before the delay, so a step that passes still fires
				// even if the event count changes while it waits.
				if (CanFireStep(currentStep)) {
					string delayStr = "";
					if (currentStep.delay > 0f) {
						delayStr = $"after {currentStep.delay}s delay";
						yield return new WaitForSeconds(currentStep.delay);
					}
					if (log) {
						for (int j = 0; j < currentStep.actions.GetPersistentEventCount(); j++) {
							Log.Info(this, $"Executing {currentStep.actions.GetPersistentTarget(j)} - {currentStep.actions.GetPersistentMethodName(j)} {delayStr}", Log.Source.Logic);
						}
					}

					currentStep.actions.Invoke();
				}
			}

			timesHasPlayed++;

			if (CanLoop()) {
				// The next run starts a frame later as a new coroutine, so a run with no delays can't
				// restart itself within the frame; the reference is replaced first, so Stop always
				// targets the live run.
				yield return null;
				actionSequenceCoroutine = Sequence();
				StartCoroutine(actionSequenceCoroutine);
			} else {
				Stop();
			}

			yield break;
		}
	}
}
