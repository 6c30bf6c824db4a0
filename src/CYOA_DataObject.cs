using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace polymorphic
{
    /// <summary>
    /// Holds no data or behaviour; both methods are empty.
    /// </summary>
    public class CYOA_DataObject : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
