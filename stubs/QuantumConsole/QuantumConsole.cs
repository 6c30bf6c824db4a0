// Stand-in for Quantum Console (QFSW.QC): Activate shows the console's container object and
// Deactivate hides it. No commands are run.
using UnityEngine;

namespace QFSW.QC
{
    public class QuantumConsole : MonoBehaviour
    {
        [SerializeField] GameObject container;

        public void Activate() => container.SetActive(true);

        public void Deactivate() => container.SetActive(false);
    }
}
