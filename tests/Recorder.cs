using System.Collections.Generic;
using polymorphic;
using UnityEngine;

namespace Tests
{
    /// <summary>A scene object that records the calls its events make.</summary>
    public class Recorder : MonoBehaviour
    {
        public readonly List<EventOptions> received = new List<EventOptions>();
        public readonly List<string> marks = new List<string>();

        public void Receive(GameEvent gameEvent, ObjectDataSO source, EventOptions options) => received.Add(options);

        public void Mark(string mark) => marks.Add(mark);
    }
}
