// What every level scene holds, as its scene file or the fighters' prefabs would: the managers,
// and Shuyan's and the enemies' bodies with the components their code reads.
using System.Collections.Generic;
using NodeCanvas.BehaviourTrees;
using UnityEngine;

namespace GameStart
{
    public static class LevelParts
    {
        // The managers every arena scene holds: the game, entity, feedback, time and audio managers.
        public static GameManager Managers(BuildConfig config)
        {
            var game = new GameObject("GameManager").AddComponent<GameManager>();
            game.buildConfig = config;
            var entities = new GameObject("EntityManager");
            entities.AddComponent<EntityTunablesComponent>().Tunables.DefaultAttackControl = new EnemyAttackControl();
            entities.AddComponent<EntityManager>();
            new GameObject("FeedbackManager").AddComponent<FeedbackManager>();
            new GameObject("TimeManager").AddComponent<TimeManager>();
            new GameObject("AudioManager").AddComponent<AudioManager>().sfx = new List<SoundClip>();
            return game;
        }

        // A body with what both fighters' Awake reads: animator, rigidbody, capsule, a skinned mesh.
        public static GameObject Fighter(GameObject go, string layer, Vector3 position, float yaw)
        {
            go.layer = LayerMask.NameToLayer(layer);
            go.transform.position = position;
            go.transform.rotation = Quaternion.Euler(0, yaw, 0);
            go.AddComponent<Animator>();
            go.AddComponent<Rigidbody>();
            var capsule = go.AddComponent<CapsuleCollider>();
            capsule.radius = 0.3f;
            capsule.height = 1.8f;
            capsule.center = new Vector3(0, 0.9f, 0);
            var body = new GameObject("Body");
            body.transform.SetParent(go.transform, false);
            body.AddComponent<SkinnedMeshRenderer>().material = new Material(Shader.Find("Toon/Outline"));
            return go;
        }

        // Shuyan's parts on her body: her Animator's controller, her controllers (focus off until a
        // duel) and her hit and trail points.
        public static void ShuyanParts(GameObject go)
        {
            Animate(go, Controllers.Shuyan());
            var shuyan = go.AddComponent<Shuyan>();
            go.AddComponent<ShuyanCombatController>();
            go.AddComponent<ShuyanFocusController>().enabled = false;
            shuyan.DefaultMaterial = go.GetComponentInChildren<Renderer>().material;
            shuyan.LeftHeadHitPoint = shuyan.RightHeadHitPoint = shuyan.LeftLegHitPoint = shuyan.RightLegHitPoint =
                shuyan.HighBlockPoint = shuyan.LowBlockPoint = shuyan.SpinePoint = shuyan.TrailPoint_LeftHand =
                shuyan.TrailPoint_RightHand = shuyan.TrailPoint_LeftFoot = shuyan.TrailPoint_RightFoot = go.transform;
        }

        // An enemy's parts on its body, as the scene file or the enemy's prefab holds them: its
        // Animator's controller, tunables, EnemyBase of the wave with its points, controllers, AI and
        // behaviour tree.
        public static EnemyBase EnemyParts(GameObject go, int wave)
        {
            Animate(go, Controllers.Enemy());
            go.AddComponent<EnemyTunablesComponent>();
            var enemy = go.AddComponent<EnemyBase>();
            enemy.EnemyRenderer = go.GetComponentInChildren<Renderer>();
            enemy.MinimumDifficulty = GameManager.GameDifficulty.Easy;
            enemy.WaveNumber = wave;
            enemy.BodyPartPoint_Head = enemy.LeftHandTrailPoint = enemy.RightHandTrailPoint =
                enemy.LeftFoodTrailPoint = enemy.RightFootTrailPoint = go.transform;
            go.AddComponent<EnemyCombatController>();
            go.AddComponent<EnemyFocusController>();
            go.AddComponent<NodeCanvas.Framework.Blackboard>();
            go.AddComponent<EnemyMotor>();
            go.AddComponent<EnemyAI>();
            go.AddComponent<BehaviourTreeOwner>();
            return enemy;
        }

        // The body's Animator plays the fighter's controller, its clips' root motion moving the body.
        static void Animate(GameObject go, AnimatorController controller)
        {
            var animator = go.GetComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            animator.applyRootMotion = true;
        }
    }
}
