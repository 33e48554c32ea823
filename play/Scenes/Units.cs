using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using Make = Play.Build;

namespace Play
{
    /// <summary>
    /// The prefabs of a battle: the units (a root with its body, collider, stats, combat, outfitter,
    /// artifact and debuff panel) and everything the combat code loads from Resources (projectiles,
    /// drops, special effects), with the parts each script looks up.
    /// </summary>
    public static class Units
    {
        private static readonly AnimatorRole[] EFFECT_ROLES =
        {
            AnimatorRole.HitEffect, AnimatorRole.HealEffect, AnimatorRole.ChargeEffect,
            AnimatorRole.BurnEffect, AnimatorRole.FreezeEffect, AnimatorRole.ShockEffect
        };

        // A unit faces right (player) or left (enemy); its collider covers the body above the feet.
        public static GameObject Unit<TCombat, TOutfitter>(string name, bool isPlayer, Vector2 size, bool extraAudio = false)
            where TCombat : DwarfCombat where TOutfitter : DwarfOutfitter
        {
            GameObject unit = Runtime.CreatePrefab(name);
            unit.tag = isPlayer ? "Player" : "Enemy";
            unit.layer = LayerMask.NameToLayer(isPlayer ? "Player" : "Enemy");
            unit.AddComponent<Rigidbody2D>().freezeRotation = true;
            BoxCollider2D box = unit.AddComponent<BoxCollider2D>();
            box.size = size;
            box.offset = new Vector2(0f, size.y / 2f - 0.05f);
            unit.AddComponent<CombatDummy>();
            DwarfStats stats = unit.AddComponent<DwarfStats>();
            TCombat combat = unit.AddComponent<TCombat>();
            combat.dwarfStats = stats;
            TOutfitter outfitter = unit.AddComponent<TOutfitter>();

            // The body: BodyAnimation moves the shoulder, the hands and the helmet of the drawn parts.
            GameObject rig = Make.Obj("Rig", unit.transform);
            BodyAnimation body = rig.AddComponent<BodyAnimation>();
            Animator bodyAnimator = rig.AddComponent<Animator>();
            Transform shoulder = Make.Obj("ShoulderPoint", rig.transform).transform;
            shoulder.localPosition = new Vector3(0f, size.y * 0.6f, 0f);
            body.ShoulderPoint = shoulder.gameObject;
            SpriteRenderer bodyRenderer = null;
            foreach (string part in DwarfOutfitter.PARTS)
            {
                bool inHand = part.Contains("hand") || part == "Shield";
                SpriteRenderer renderer = Make.Add<SpriteRenderer>(part, inHand ? shoulder : rig.transform);
                if (part == "Body")
                {
                    bodyRenderer = renderer;
                }
            }
            Make.Set(body, "_mainhand", shoulder.Find("Mainhand"));
            Make.Set(body, "_offhand", shoulder.Find("Offhand"));
            Make.Set(body, "_helmet", rig.transform.Find("Helmet"));
            Make.Set(body, "_centerOffset", new Vector2(0f, size.y / 2f));

            // The effects drawn over the unit, each with its animator.
            var pairs = new System.Collections.Generic.List<AnimatorPair>
            {
                new AnimatorPair { role = AnimatorRole.Body, animator = bodyAnimator, spriteRenderer = bodyRenderer }
            };
            foreach (AnimatorRole role in EFFECT_ROLES)
            {
                SpriteRenderer renderer = Make.Add<SpriteRenderer>(role.ToString(), unit.transform);
                pairs.Add(new AnimatorPair { role = role, animator = renderer.gameObject.AddComponent<Animator>(), spriteRenderer = renderer });
            }
            Make.Set(outfitter, "animatorPairs", pairs);
            Make.Set(outfitter, "ultimateOutlineMaterial", new Material());
            ParticleSystem poison = Make.Add<ParticleSystem>("PoisonEffect", unit.transform);
            poison.gameObject.AddComponent<ParticleSystemRenderer>();
            Make.Set(outfitter, "poisonEffectPS", poison);

            Make.Add<AudioSource>("AttackAudio", unit.transform);
            if (extraAudio)
            {
                Make.Add<AudioSource>("ExtraAudio", unit.transform);
            }
            Make.Add<SpriteRenderer>("Artifact", unit.transform).gameObject.AddComponent<ArtifactController>();

            BattleDebuffPanel debuffPanel = Make.Add<BattleDebuffPanel>("DebuffPanel", unit.transform);
            debuffPanel.transform.localPosition = new Vector3(0f, size.y + 0.1f, 0f);
            debuffPanel.dwarfCombat = combat;
            GameObject debuffIcon = Runtime.CreatePrefab("DebuffIcon");
            debuffIcon.AddComponent<SpriteRenderer>();
            debuffPanel.battleDebuffIconPrefab = debuffIcon;
            return unit;
        }

        /// <summary>
        /// The prefabs and sprite sheets the combat code loads by path; registered once.
        /// </summary>
        public static void RegisterCombatResources()
        {
            if (Resources.Load("Combat/Prefabs/Arrow") is GameObject)
            {
                return;
            }
            // The debuff icons, in sheet order, each named after its debuff.
            foreach (var debuff in DwarfDatabase.DEBUFF_SPRITE_NUM.OrderBy(pair => pair.Value))
            {
                Runtime.RegisterResource("icons_ui/debuff_symbols/" + debuff.Value, Resources.Load<Sprite>("debuff " + debuff.Key));
            }

            Projectile<ArrowBehaviour>("Arrow", true);
            Projectile<FrostboltBehaviour>("Frostbolt", true);
            Projectile<RavenProjectileBehaviour>("Raven", true);
            Projectile<PiercingArrowBehaviour>("PiercingArrow", true);
            Projectile<StraightProjectileBehaviour>("Fireball", true);
            Projectile<PiercingProjectileBehaviour>("Phoenix", true);
            Projectile<RimuBerryBehaviour>("RimuBerry", true, "HealPlayer");
            Projectile<GrenadeBehaviour>("Grenade", true);
            Projectile<TornadoBehaviour>("Tornado", true);
            Projectile<CannonballBehaviour>("Cannonball", true);
            Projectile<ThrowingAxeBehaviour>("ThrowingAxe", true).GetComponent<Rigidbody2D>().mass = 1f;
            Projectile<KugelblitzBehaviour>("Kugelblitz", false).AddComponent<AudioSource>();
            Projectile<ChainHealBehaviour>("ChainHeal", false, "HealPlayer");
            Projectile<ItemDropBehaviour>("ItemDrop", false, "IgnoreCollision");
            Projectile<MythrilDropBehaviour>("MythrilDrop", false, "IgnoreCollision");
            foreach (ObjectPoolingManager.SpecialEffect effect in System.Enum.GetValues(typeof(ObjectPoolingManager.SpecialEffect)))
            {
                GameObject special = Runtime.CreatePrefab(effect.ToString());
                special.AddComponent<SpriteRenderer>();
                special.AddComponent<Animator>();
                special.AddComponent<FadingScript>();
                Wire(special.AddComponent<SpecialEffectBehavior>());
                Runtime.RegisterResource("Combat/Prefabs/SpecialEffects/" + effect, special);
            }
        }

        private static GameObject Projectile<T>(string name, bool flies, string layer = "ArrowPlayer") where T : MonoBehaviour
        {
            GameObject projectile = Effect<T>(name, flies, layer);
            Runtime.RegisterResource("Combat/Prefabs/" + name, projectile);
            return projectile;
        }

        // A projectile flies on its own light body with a trigger collider, on the player's
        // projectile layer until the code moves an enemy's copy to the enemy's. The code launches
        // it with one push of force, so its mass sets its speed.
        public static GameObject Effect<T>(string name, bool flies, string layer = "ArrowPlayer") where T : MonoBehaviour
        {
            GameObject projectile = Runtime.CreatePrefab(name);
            projectile.layer = LayerMask.NameToLayer(layer);
            projectile.AddComponent<SpriteRenderer>();
            projectile.AddComponent<Animator>();
            if (flies)
            {
                projectile.AddComponent<Rigidbody2D>().mass = 0.05f;
                projectile.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.1f);
                projectile.GetComponent<BoxCollider2D>().isTrigger = true;
                projectile.AddComponent<AudioSource>();
            }
            Wire(projectile.AddComponent<T>());
            return projectile;
        }
    
        // The parts a prefab script has the editor hand it (effects, renderers, sounds): each empty
        // component field gets a child of its own with that component, each material field a
        // material.
        private static void Wire(MonoBehaviour script)
        {
            for (System.Type type = script.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField));
                    if (!serialized || field.GetValue(script) != null)
                    {
                        continue;
                    }
                    if (field.FieldType == typeof(Material))
                    {
                        field.SetValue(script, new Material());
                    }
                    else if (typeof(Component).IsAssignableFrom(field.FieldType) && field.FieldType.Assembly == typeof(Component).Assembly)
                    {
                        GameObject part = Make.Obj(field.Name.TrimStart('_'), script.transform);
                        System.Type partType = field.FieldType == typeof(Collider2D) ? typeof(BoxCollider2D) : field.FieldType;
                        field.SetValue(script, partType == typeof(Transform) ? part.transform : part.AddComponent(partType));
                    }
                }
            }
        }
    }
}
