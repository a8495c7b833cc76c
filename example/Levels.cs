/*
 * Registers the shared visual prefabs under Resources paths and builds the level-part prefabs that
 * GameScene hands to EndlessLevel. Each part is a top-level object whose fill callback places
 * cannons, pickups, rotators and obstacles at given heights through the Add helpers. Part then
 * sets the difficulty and tutorial flags and marks the part as an asset. GameScene also calls
 * AddCannon for the player's start cannon. Child names come from the parent's child count at the
 * moment each child is added, so they depend on the order of the Add calls.
 */
using CannonRun;
using UnityEngine;
using static Example.SceneKit;

namespace Example
{
    /// <summary>
    /// The level prefabs: the visuals the game loads by Resources path, and the level parts the
    /// EndlessLevel stacks. Cannons sit 8 apart straight above each other, so a standard cannon's
    /// straight shot (force 750 for one physics step on the player's mass 1: 15 units a second)
    /// reaches the next one; a part's top cannon is 3.5 below the next part's first.
    /// </summary>
    internal static class Levels
    {
        public const float CANNON_FORCE = 750f;
        /// <summary>
        /// Used only for the player's start cannon in GameScene.
        /// </summary>
        public const float START_CANNON_FORCE = 1600f;

        public static void RegisterVisuals()
        {
            // A single empty Mesh is shared by every cannon and fruit slot below, so they all hold
            // the same mesh reference.
            var mesh = new Mesh();

            // Cannons/CannonVisuals: the asset with its animator, the shot effects and the turn visual.
            var turnVisual = Obj("TurnCannonVisual", null);
            var turn = Add<TurnCannonVisual>(turnVisual);
            turn.TurnCannonButton = Obj("TurnButton", turnVisual.transform);
            turn.TurnCannonWheel = Obj("Cogwheel", turnVisual.transform);
            // The turn visual is only marked as an asset, not registered under a path;
            // CannonVisuals reaches it through TurnCannonVisualPrefab.
            Host.MarkAsset(turnVisual);

            var cannonVisuals = Obj("CannonVisuals", null);
            var cannonVisual = Add<CannonVisual>(cannonVisuals);
            var cannonAsset = Obj("Cannon_Asset", cannonVisuals.transform);
            Add<SkinnedMeshRenderer>(cannonAsset);
            Animated(cannonAsset, true);
            cannonVisual.StandardCannon = mesh;
            cannonVisual.TurnCannon = mesh;
            cannonVisual.AutoCannon = mesh;
            cannonVisual.ExplodingCannon = mesh;
            cannonVisual.BonusCannon = mesh;
            cannonVisual.ShootExplosion = Obj("ShootExplosion", cannonVisuals.transform);
            cannonVisual.BarrelExplosion = Obj("BarrelExplosion", cannonVisuals.transform);
            cannonVisual.BonusShotFX = Obj("BonusShotFX", cannonVisuals.transform, 0f, 0f, false);
            cannonVisual.FXRoot = Obj("FXRoot", cannonVisuals.transform);
            cannonVisual.TurnCannonVisualPrefab = turn;
            Host.RegisterAsset("Cannons/CannonVisuals", cannonVisuals);

            // Pickups/Pickup_Visual and its two materials.
            var pickupVisuals = Obj("Pickup_Visual", null);
            var pickupVisual = Add<PickupVisual>(pickupVisuals);
            pickupVisual.FruitAsset = Obj("Fruit", pickupVisuals.transform);
            Add<SkinnedMeshRenderer>(pickupVisual.FruitAsset);
            pickupVisual.CollectFX = Particles("CollectFX", pickupVisuals.transform).gameObject;
            // The chained assignments across these three lines give all eleven fruit slots the
            // same mesh.
            pickupVisual.Pinapple = pickupVisual.Melon = pickupVisual.Strawberry = pickupVisual.Orange = mesh;
            pickupVisual.Cherry = pickupVisual.Grapes = pickupVisual.Papaya = pickupVisual.Lemon = mesh;
            pickupVisual.Apple = pickupVisual.SuperFruit = pickupVisual.Aim = mesh;
            Host.RegisterAsset("Pickups/Pickup_Visual", pickupVisuals);
            Host.RegisterAsset("Pickups/Materials/AimingHelp", new Material { name = "AimingHelp" });
            Host.RegisterAsset("Pickups/Materials/Pickup_Fruits", new Material { name = "Pickup_Fruits" });

            // Obstacles: each visual carries the collider the player hits.
            var enemy = Obj("ObstacleEnemyVisual", null);
            var enemyVisual = Add<ObstacleEnemyVisual>(enemy);
            enemyVisual.ObstacleEnemyHover = Obj("Hover", enemy.transform);
            // The enemy asset is nested under Hover, so it moves with the hover object, while the
            // collider sits on the root.
            enemyVisual.ObstacleEnemyAsset = Obj("Enemy", enemyVisual.ObstacleEnemyHover.transform);
            Animated(enemyVisual.ObstacleEnemyAsset, true);
            Add<SphereCollider>(enemy).radius = 0.75f;
            Host.RegisterAsset("Obstacles/ObstacleEnemyVisual", enemy);

            string[] sizes = { "Small", "Medium", "Big" };
            for (int i = 0; i < sizes.Length; i++)
            {
                var obstacle = Obj("Obstacle" + sizes[i] + "Visual", null);
                Add<ObstacleVisual>(obstacle).ObstacleAsset = Obj("Asset", obstacle.transform);
                // The radius grows 0.5 per size: 0.5 for Small, 1.0 for Medium and 1.5 for Big.
                // The registered path uses the same size name as the object.
                Add<SphereCollider>(obstacle).radius = 0.5f + 0.5f * i;
                Host.RegisterAsset("Obstacles/Obstacle" + sizes[i] + "Visual", obstacle);
            }

            var rotator = Obj("RotatorVisual", null);
            Add<GroupVisual>(rotator).GroupAsset = Obj("Asset", rotator.transform);
            Host.RegisterAsset("Groups/RotatorVisual", rotator);
        }

        /// <summary>Tutorial parts in play order; 3 holds the turn cannon, 4 the exploding one.</summary>
        public static LevelPart[] Tutorial()
        {
            // The parts pass tutorial indices 0 to 4 in array order and all have difficulty 0.
            // TutorialFruits ends at y 8, while the others end at 16.
            return new[]
            {
                Part("TutorialStart", 0, 0, p => { AddCannon(p, 0f); AddPickup(p, 4f); AddCannon(p, 8f); AddPickup(p, 12f); AddCannon(p, 16f); }),
                Part("TutorialAuto", 0, 1, p => { AddCannon(p, 0f); AddCannon(p, 8f, Cannon.CannonType.AUTO); AddPickup(p, 12f); AddCannon(p, 16f); }),
                Part("TutorialFruits", 0, 2, p => { AddCannon(p, 0f); AddPickup(p, 3f); AddPickup(p, 5f); AddCannon(p, 8f); }),
                Part("TutorialTurn", 0, 3, p => { AddCannon(p, 0f); AddTurn(p, 8f); AddCannon(p, 16f); }),
                Part("TutorialExplode", 0, 4, p => { AddCannon(p, 0f); AddCannon(p, 8f).Explode = true; AddPickup(p, 12f); AddCannon(p, 16f); }),
            };
        }

        /// <summary>Random parts: four of difficulty 0, then one each of 1 to 4.</summary>
        public static LevelPart[] Random()
        {
            // Every part here passes tutorial index -1, so Part marks none of them as tutorial.
            // Only Rotator gets MidForwardFocus, and only because of its name.
            return new[]
            {
                Part("Straight", 0, -1, p => { AddCannon(p, 0f); AddPickup(p, 4f); AddCannon(p, 8f); AddPickup(p, 12f); AddCannon(p, 16f); }),
                Part("Auto", 0, -1, p => { AddCannon(p, 0f); AddCannon(p, 8f, Cannon.CannonType.AUTO); AddPickup(p, 12f); AddCannon(p, 16f); }),
                Part("Rotating", 0, -1, p => { AddCannon(p, 0f); AddPickup(p, 4f); AddRotating(p, 8f); AddPickup(p, 12f); AddCannon(p, 16f); }),
                Part("Rotator", 0, -1, p => { AddCannon(p, 0f); AddRotator(p, 8f); AddCannon(p, 16f); }),
                Part("Enemy", 1, -1, p => { AddCannon(p, 0f); AddObstacle(p, 4f, Obstacle.ObstacleType.SLURPY, 3f); AddCannon(p, 8f); }),
                Part("Moving", 2, -1, p => { AddCannon(p, 0f); AddMoving(p, 8f); AddObstacle(p, 12f, Obstacle.ObstacleType.SMALL, 3f); AddCannon(p, 16f); }),
                Part("Medium", 3, -1, p => { AddCannon(p, 0f); AddObstacle(p, 4f, Obstacle.ObstacleType.MEDIUM, 4f); AddCannon(p, 8f, Cannon.CannonType.AUTO); AddCannon(p, 16f); }),
                Part("Big", 4, -1, p => { AddCannon(p, 0f); AddObstacle(p, 4f, Obstacle.ObstacleType.BIG, 5f); AddCannon(p, 8f).Explode = true; AddCannon(p, 16f); }),
            };
        }

        private static LevelPart Part(string _name, int _difficulty, int _tutorialIndex, System.Action<Transform> _fill)
        {
            var go = Obj(_name, null);
            var part = Add<LevelPart>(go);
            part.Difficulty = _difficulty;
            // Any negative index marks a non-tutorial part; -1 is what Random passes.
            part.IsTutorial = _tutorialIndex >= 0;
            part.TutorialIndex = _tutorialIndex;
            // The flag is chosen by name, so renaming the Rotator part turns it off.
            part.MidForwardFocus = _name == "Rotator";
            // _fill runs before MarkAsset, so all children exist when the part is marked.
            _fill(go.transform);
            Host.MarkAsset(go);
            return part;
        }

        public static Cannon AddCannon(Transform _parent, float _y, Cannon.CannonType _type = Cannon.CannonType.STANDARD, float _force = CANNON_FORCE)
        {
            // The name uses the parent's current child count, which includes pickups and
            // obstacles. TutorialStart therefore gets Cannon0, Pickup1, Cannon2, Pickup3 and
            // Cannon4.
            var go = Obj("Cannon" + _parent.childCount, _parent, 0f, _y);
            var trigger = Add<SphereCollider>(go);
            trigger.isTrigger = true;
            // The cannon trigger's radius of 0.8 is larger than the 0.5 used for pickups.
            trigger.radius = 0.8f;
            var cannon = Add<Cannon>(go);
            cannon.Type = _type;
            cannon.Force = _force;
            return cannon;
        }

        private static void AddTurn(Transform _parent, float _y)
        {
            // Makes a TURN cannon that rotates endlessly left with a RotateTime of 2.
            var cannon = AddCannon(_parent, _y, Cannon.CannonType.TURN);
            cannon.RotateDirection = Rotateable.RotateDirectionType.ENDLESS_LEFT;
            cannon.RotateTime = 2f;
        }

        private static void AddRotating(Transform _parent, float _y)
        {
            // Makes a standard cannon set to ROTATE_TO 30 degrees with a RotateTime of 1.
            var cannon = AddCannon(_parent, _y);
            cannon.RotateDirection = Rotateable.RotateDirectionType.ROTATE_TO;
            cannon.RotateTo = 30f;
            cannon.RotateTime = 1f;
        }

        private static void AddMoving(Transform _parent, float _y)
        {
            // Makes a standard cannon with MoveToPosition (3, 0) and a MoveDuration of 1.5.
            var cannon = AddCannon(_parent, _y);
            cannon.MoveToPosition = new Vector2(3f, 0f);
            cannon.MoveDuration = 1.5f;
        }

        private static void AddRotator(Transform _parent, float _y)
        {
            // Puts a standard cannon at the centre of a Group that rotates endlessly left with a
            // RotateTime of 4. The cannon is a child of the group, so it turns with it, and it is
            // named Cannon0 because the group has no other children yet.
            var go = Obj("Rotator" + _parent.childCount, _parent, 0f, _y);
            var group = Add<Group>(go);
            group.RotateDirection = Rotateable.RotateDirectionType.ENDLESS_LEFT;
            group.RotateTime = 4f;
            var cannon = AddCannon(go.transform, 0f);
            cannon.AlwaysActive = true;
        }

        private static void AddPickup(Transform _parent, float _y)
        {
            var go = Obj("Pickup" + _parent.childCount, _parent, 0f, _y);
            var trigger = Add<SphereCollider>(go);
            trigger.isTrigger = true;
            trigger.radius = 0.5f;
            Add<Pickup>(go);
        }

        /// <summary>An obstacle crossing the shot's path from side to side.</summary>
        private static void AddObstacle(Transform _parent, float _y, Obstacle.ObstacleType _type, float _sweep)
        {
            // The obstacle starts at x -_sweep and gets a MoveToPosition of twice _sweep. The
            // Enemy part's sweep of 3 gives a start at x -3 and (6, 0); Big's sweep of 5 gives -5
            // and (10, 0).
            var go = Obj("Obstacle" + _parent.childCount, _parent, -_sweep, _y);
            var obstacle = Add<Obstacle>(go);
            obstacle.Type = _type;
            obstacle.MoveToPosition = new Vector2(2f * _sweep, 0f);
            obstacle.MoveDuration = 2f;
        }
    }
}
