/*
 * Collectible fruit whose score and selection chance come from a shared table loaded once from
 * data/PickupData. The first Awake loads the table and turns its probabilities into running
 * totals. Every Awake then calls Init, which reads Value for the current Type and sets up the
 * visual. Collect shrinks and hides the pickup, Reset restores it, and the super-pickup calls swap
 * Type with an animated mesh change.
 */
using System;
using System.Collections.Generic;
using GarneRa.tween;
using GarneRa.utility;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

namespace CannonRun
{
    [ExecuteInEditMode]
    public class Pickup : Moveable
    {
        public enum PickupType
        {
            STRAWBERRY,
            PINEAPPLE,
            CHERRY,
            MELON,
            ORANGE,
            GRAPES,
            APPLE,
            PAPAYA,
            LEMON,
            SUPERPICKUP,
            AIM,
            NUM
        }

        public static List<PickupData> DataList;

        public PickupType Type = PickupType.STRAWBERRY;
        public PickupVisual Visual { get; private set; }
        public int Value;

        private PickupType m_lastType = PickupType.STRAWBERRY;

        public void Collect()
        {
            GetComponent<Collider>().enabled = false;
            transform.DOScale(Vector3.zero, 0.25f).OnComplete(() => gameObject.SetActive(false));

            Visual.GetComponent<PickupVisual>().PickupFruit();
            MasterAudio.PlaySoundAndForget("eatFruit");
        }

        public override void Reset()
        {
            base.Reset();

            gameObject.SetActive(true);
            transform.localScale = Vector3.one;
            GetComponent<Collider>().enabled = true;
        }

        public override void Init()
        {
            GetComponent<Collider>().enabled = true;
            base.Init();

            // DataList is indexed by the enum value, so the data rows must follow PickupType
            // order.
            Value = DataList[(int)Type].Value;
            var visual = transform.FindChild("Visuals");
            Visual = visual ? visual.GetComponent<PickupVisual>() : Utils.InstantiateFromResource<PickupVisual>("Pickups/Pickup_Visual", transform, "Visuals");
            Visual.Init(this);
        }

        public void ActivateSuperPickup()
        {
            // Calls should alternate with DeactivateSuperPickup, since a second call would store
            // SUPERPICKUP as the type to return to.
            m_lastType = Type;
            Type = PickupType.SUPERPICKUP;
            Value = DataList[(int)Type].Value;
            AnimateChange();
        }

        public void DeactivateSuperPickup()
        {
            Type = m_lastType;
            Value = DataList[(int)Type].Value;
            AnimateChange();
        }

        private void AnimateChange()
        {
            // Example: a delay of 0.3 shrinks from 0.3 to 0.4 s, swaps the mesh at 0.4, grows back
            // by 0.5 and punches until 0.75, so pickups changed together start at random times.
            var delayTime = UnityEngine.Random.Range(0, 0.5f);
            transform.DOScale(Vector3.zero, 0.1f).OnComplete(() => Visual.ChangeMesh(Type)).SetDelay(delayTime);
            transform.DOScale(Vector3.one, 0.1f).SetDelay(0.1f + delayTime);
            transform.DOPunchScale(Vector3.one * 1.5f, 0.25f, 10, 1f).SetDelay(0.2f + delayTime);
        }

        protected override void Awake()
        {
            base.Awake();
            if (DataList == null)
            {
                DataList = Utils.LoadTextData<PickupData>("data/PickupData");
                UpdateProbabilities();
            }

            Init();
        }

        private void UpdateProbabilities()
        {
            // Example: probabilities 0.5, 0.3, 0.2 become 0.5, 0.8, 1.0, each entry holding the
            // sum up to itself.
            for (int i = 0; i < DataList.Count; i++)
            {
                if (i > 0)
                    DataList[i].Probablity += DataList[i - 1].Probablity;
            }
        }
    }
}
