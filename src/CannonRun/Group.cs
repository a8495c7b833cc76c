/*
 * Rotating group of level objects. Init sets up the inherited move and rotate tweens, reuses or
 * creates the rotator visual and passes itself to it. Moveable children pick this group up as
 * their parent, so their IsMoving also reports the group's motion.
 */
using System;
using System.Collections.Generic;
using GarneRa.utility;
using GarneRa.tween;
using UnityEngine;

namespace CannonRun
{
    [ExecuteInEditMode]
    public class Group : Rotateable
    {
        public enum GroupType
        {
            ROTATOR
        }

        public static List<PickupData> DataList;
        public GroupType Type = GroupType.ROTATOR;
        public GroupVisual Visual { get; private set; }

        public override void Init()
        {
            base.Init();
            ControlRotate = false;

            var visual = transform.FindChild("Visuals");
            switch (Type)
            {
                case GroupType.ROTATOR:
                    Visual = visual ? visual.GetComponent<GroupVisual>() : Utils.InstantiateFromResource<GroupVisual>("Groups/RotatorVisual", transform, "Visuals");
                    break;
            }

            Visual.Init(this);
        }

        void OnDisable()
        {
            KillTweens();
        }

        protected override void Awake()
        {
            base.Awake();
            Init();
        }
    }
}
