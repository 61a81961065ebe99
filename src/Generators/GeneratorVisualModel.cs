/*
 * Holds the scene references a generator prefab exposes to GeneratorViewBase: employee and
 * customer points, the manager, label, particles, queues, animations and a static-batching root.
 * Inspector callbacks fill queues from queuesContainer.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace Zaltanix.IdleMarket.Generators
{
    public class GeneratorVisualModel : MonoBehaviour
    {
        [SerializeField]
        public Transform[] employees;
        [SerializeField]
        public Transform[] pointCustomer;
        [SerializeField]
        public Transform manager;
        [SerializeField]
        public TextMeshPro indexLabel;
        [SerializeField]
        public ParticleSystem boostParticles;
        [SerializeField]
        public Transform leaveCabinPosition;
        /// <summary>
        /// Editing the container in the inspector refills queues. Validation fails when the
        /// container is missing or holds no queue components.
        /// </summary>
        [SerializeField, OnValueChanged(nameof(FindQueues)), ValidateInput(nameof(HasQueues))]
        public Transform queuesContainer;
        public GeneratorQueueVisualModel[] queues;
        public Transform progressWidgetPosition;
        void FindQueues(Transform container)
        {
            if (container == null) 
                return;
            queues = container.GetComponentsInChildren<GeneratorQueueVisualModel>();
        }
        
        bool HasQueues(Transform container)
        {
            if (container == null) 
                return false;
            // Validation also refills queues as a side effect. GetComponentsInChildren skips
            // inactive children and includes the container itself.
            queues = container.GetComponentsInChildren<GeneratorQueueVisualModel>();
            if (queues.Length == 0)
                return false;
            return true;
        }
        
        [SerializeField]
        public List<Animation> amusementAnimations = new List<Animation>();

        [SerializeField]
        public int turnsAmount = 1;

        [SerializeField]
        public Transform staticMaster;
    }
}
