// The prefab assets the scripts instantiate (every PrefabData field they read, the UI signs), built
// in code under an inactive "Prefabs" root so that they never wake as assets; and the shared
// person model of the rescuers and their showcase copies.
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.StandIn;

namespace HeadlessPlayer
{
    /// <summary>
    /// Shares the built assets through static fields: data goes to the boot scene's component, and
    /// the two signs go to the UI manager. Those scene builders read the fields directly, so they
    /// see null unless Build has already run.
    /// </summary>
    internal static class Prefabs
    {
        internal static PrefabData data;
        internal static WordSign wordSign;
        internal static HelpMeSign helpMeSign;
        /// <summary>
        /// The parent of every asset. It is set inside Build's callback and read by Asset, WordSign
        /// and HelpMeSign, so these helpers depend on Build having created it first.
        /// </summary>
        static Transform root;

        internal static void Build()
        {
            Engine.Build(() =>
            {
                var rootGo = new GameObject("Prefabs");
                // The root is switched off before any child exists, so every asset below it is
                // inactive in the hierarchy from the start. Each child's own active flag still
                // stays as it was set.
                rootGo.SetActive(false);
                // Keeps the root and all assets under it alive across scene loads, so the boot, UI
                // and game scenes all see the same objects.
                Object.DontDestroyOnLoad(rootGo);
                root = rootGo.transform;

                // A ScriptableObject is obtained through CreateInstance rather than a constructor.
                var d = (PrefabData)ScriptableObject.CreateInstance(typeof(PrefabData));
                d.name = "PrefabData";
                // The level's stretcher is built with isShowpiece false, so it gets a frozen body
                // and a solid box. The showcase copy built in Scenes passes true and gets neither.
                d.stretcher = Stretcher("Stretcher", false);
                d.pathFinder = Asset("PathFinder").AddComponent<PathFinder>();
                // The NavMeshAgent sits on the same object as PathFinder.
                d.pathFinder.gameObject.AddComponent<NavMeshAgent>();
                d.pathRecorder = Asset("PathRecorder").AddComponent<PathRecorder>();
                d.pathDrawer = Asset("PathDrawer").AddComponent<PathDrawer>();
                d.goal = Asset("Goal").AddComponent<Goal>();
                d.stone = Stone();
                // Four sets of five materials, each set with its own base name, for example
                // EarthWinterGpu0 to EarthWinterGpu4.
                d.earthMats = Make.Mats("Earth", 5);
                d.earthMats_gpu = Make.Mats("EarthGpu", 5);
                d.earthMats_winter = Make.Mats("EarthWinter", 5);
                d.earthMats_winter_gpu = Make.Mats("EarthWinterGpu", 5);
                d.earthFX = EarthFX();
                d.star = Star();
                d.tornado = Tornado();
                d.vulcano = Vulcano();
                d.steam = Steam();
                d.steamHole = SteamHole();
                d.beast = Beast();
                // Smoke adds a trigger sphere only when a tag is given: the fighting smoke, tagged
                // "Fighting", gets one, and the bite smoke, passed null, has no collider.
                d.fightingSmoke = Smoke("FightingSmoke", "Fighting");
                d.biteSmoke = Smoke("BiteSmoke", null);
                d.spear = Spear();
                d.hunter = Hunter();
                d.meat = Meat();
                d.meatCrumbs = MeatCrumbs();
                d.shark = Shark();
                d.fruit = Fruit();
                d.monkey = Monkey();
                d.tako = Tako();
                d.cave = Cave();
                d.raft = Raft();
                d.mermaid = Mermaid();
                d.bomb = Bomb();
                d.swirl = Swirl();
                // The finished data object is published only after every field has been filled.
                data = d;

                // The signs are UI rects built under the same inactive root, after the data.
                wordSign = WordSign();
                helpMeSign = HelpMeSign();
            });
        }

        /// <summary>
        /// A tag of null leaves the object with its default tag.
        /// </summary>
        static GameObject Asset(string name, string tag = null)
        {
            var go = Make.Go(name, root);
            if (tag != null)
            {
                go.tag = tag;
            }
            return go;
        }

        /// <summary>The stretcher: four handle points, a body and a collider (the level's copy and the showcase's).</summary>
        internal static Stretcher Stretcher(string name, bool isShowpiece, Transform parent = null)
        {
            // Without a parent the stretcher becomes an asset under the inactive root; with one,
            // as for the showcase, it is a plain child of that parent.
            var go = parent == null ? Asset(name) : Make.Go(name, parent);
            var s = go.AddComponent<Stretcher>();
            s.isShowpiece = isShowpiece;
            // The first digit picks the end (z +1.3 for 0, z -1.3 for 1) and the second picks the
            // side (x +0.3 for 0, x -0.3 for 1). The box below is 2.2 long, with half-length 1.1,
            // so the handles reach 0.2 beyond each end.
            s.handle00 = Make.Go("Handle00", go, 0.3f, 0f, 1.3f).transform;
            s.handle01 = Make.Go("Handle01", go, -0.3f, 0f, 1.3f).transform;
            s.handle10 = Make.Go("Handle10", go, 0.3f, 0f, -1.3f).transform;
            s.handle11 = Make.Go("Handle11", go, -0.3f, 0f, -1.3f).transform;
            Make.Model("Model", go);
            if (!isShowpiece)
            {
                Make.Body(go);
                Make.Box(go, new Vector3(0.6f, 0.1f, 2.2f), Vector3.zero, false);
            }
            return s;
        }

        static GameObject Stone()
        {
            var go = Asset("Stone", "Rock");
            go.AddComponent<Rock>();
            // A trigger sphere of radius 0.5 centred 0.5 up, so it covers y 0 to 1 above the
            // stone's origin.
            Make.Sphere(go, 0.5f, true, 0.5f);
            Make.Model("Model", go);
            return go;
        }

        static EarthFX EarthFX()
        {
            var go = Asset("EarthFX");
            var fx = go.AddComponent<EarthFX>();
            fx.beachFX = Make.Go("BeachFX", go).AddComponent<ParticleSystem>();
            fx.iceFX = Make.Go("IceFX", go).AddComponent<ParticleSystem>();
            return fx;
        }

        static Star Star()
        {
            var go = Asset("Star", "Star");
            Make.Sphere(go, 0.5f, true, 0.5f);
            var star = go.AddComponent<Star>();
            star.rotateSpeed = 180f;
            // Coin and diamond are separate models at the same point, 0.5 above the origin.
            star.coin = Make.Model("Coin", go, 0f, 0.5f);
            star.diamond = Make.Model("Diamond", go, 0f, 0.5f);
            return star;
        }

        static Tornado Tornado()
        {
            var go = Asset("Tornado", "Tornado");
            // An upright trigger capsule of radius 0.6 and height 3, spanning y 0 to 3.
            Make.Capsule(go, 0.6f, 3f, true);
            var t = go.AddComponent<Tornado>();
            t.speed = 1f;
            t.model = Make.Model("Model", go);
            return t;
        }

        static Vulcano Vulcano()
        {
            // The rock is built as its own asset before the volcano because the volcano keeps a
            // reference to it. Its sphere is solid, not a trigger.
            var rock = Asset("VulcanoRock", "FireRock");
            Make.Sphere(rock, 0.3f, false);
            Make.Model("Model", rock);

            var go = Asset("Vulcano");
            var v = go.AddComponent<Vulcano>();
            v.model = Make.Model("Model", go);
            v.firePos = Make.Go("FirePos", go, 0f, 1.5f);
            v.rockPrefab = rock;
            // Each call makes a separate curve object, so the volcano, shark, monkey and mermaid
            // curves share the same shape but not the same instance.
            v.rockCurve = Make.Curve(0f, 0f, 0.5f, 1f, 1f, 0f);
            v.rockAmount = 6;
            v.interval0 = 2;
            return v;
        }

        static SteamArea Steam()
        {
            var go = Asset("Steam");
            var area = go.AddComponent<SteamArea>();
            var shape = Make.Go("Shape", go);
            // Shape is scaled 3x1x3, and Img is parented with local scale kept, so it takes on
            // that scale.
            shape.transform.localScale = new Vector3(3f, 1f, 3f);
            shape.AddComponent<SteamShape>();
            area.imgs = new[] { Make.Model("Img", shape) };
            return area;
        }

        static SteamHole SteamHole()
        {
            // The "Steam" tag goes on the hole, not on the area built above.
            var go = Asset("SteamHole", "Steam");
            Make.Sphere(go, 0.5f, true, 0.5f);
            var hole = go.AddComponent<SteamHole>();
            hole.steamFX = Make.Go("SteamFX", go).AddComponent<ParticleSystem>();
            Make.Model("Model", go);
            return hole;
        }

        static Beast Beast()
        {
            var go = Asset("Beast", "Beast");
            Make.Body(go);
            // A box 1.4 tall centred 0.7 up, so its base lies on the origin (0.7 - 0.7 = 0).
            Make.Box(go, new Vector3(0.6f, 1.4f, 1.2f), new Vector3(0f, 0.7f, 0f), false);
            go.AddComponent<PathFinderAgent>();
            var b = go.AddComponent<Beast>();
            b.model = Make.Go("Model", go);
            // Only the wolf skin is left active; the other five are built inactive, so a fresh
            // beast shows the wolf.
            b.wolf = Skin("Wolf", b.model, true);
            b.lion = Skin("Lion", b.model, false);
            b.bear = Skin("Bear", b.model, false);
            b.yeti = Skin("Yeti", b.model, false);
            b.hunter = Skin("Hunter", b.model, false);
            b.croco = Skin("Croco", b.model, false);
            return b;
        }

        static GameObject Skin(string name, GameObject parent, bool active)
        {
            var go = Make.Model(name, parent);
            go.AddComponent<Animator>();
            // The active flag is set last, after the Animator has been added.
            go.SetActive(active);
            return go;
        }

        static GameObject Smoke(string name, string tag)
        {
            var go = Asset(name, tag);
            go.AddComponent<ParticleSystem>();
            if (tag != null)
            {
                Make.Sphere(go, 0.8f, true);
            }
            return go;
        }

        static Spear Spear()
        {
            var go = Asset("Spear", "Spear");
            Make.Body(go);
            // Built by hand rather than with Make.Capsule: direction 2 lays the capsule along z
            // with its centre at the origin, so it spans z -0.75 to 0.75 instead of standing
            // upright.
            var c = go.AddComponent<CapsuleCollider>();
            c.radius = 0.1f;
            c.height = 1.5f;
            c.direction = 2;
            var s = go.AddComponent<Spear>();
            s.model0 = Make.Model("Spear", go);
            s.model1 = Make.Model("Boomerang", go);
            return s;
        }

        static Hunter Hunter()
        {
            var go = Asset("Hunter");
            Make.Body(go);
            Make.Capsule(go, 0.3f, 1.8f, false);
            var h = go.AddComponent<Hunter>();
            // Model and Hand sit under RotateLayer, so turning that layer turns both. The body
            // collider and the AttackRange are children of the root object instead.
            h.rotateLayer = Make.Go("RotateLayer", go).transform;
            h.model = Make.Model("Model", h.rotateLayer.gameObject);
            h.model.AddComponent<Animator>();
            h.hand = Make.Go("Hand", h.rotateLayer, 0.3f, 1.2f, 0.2f).transform;
            var range = Make.Go("AttackRange", go, 0f, 0.05f);
            // Gets a bare MeshFilter and MeshRenderer with no mesh or material, unlike Make.Model.
            // The range materials are set on the AttackRange component instead.
            range.AddComponent<MeshFilter>();
            range.AddComponent<MeshRenderer>();
            h.attackRange = range.AddComponent<AttackRange>();
            h.attackRange.normalMat = Make.Mat("RangeNormal");
            h.attackRange.lineMat = Make.Mat("RangeLine");
            return h;
        }

        static Meat Meat()
        {
            var go = Asset("Meat", "Meat");
            Make.Sphere(go, 0.5f, true, 0.3f);
            var m = go.AddComponent<Meat>();
            m.meat = Make.Model("Meat", go);
            m.fish = Make.Model("Fish", go);
            return m;
        }

        static GameObject MeatCrumbs()
        {
            var go = Asset("MeatCrumbs");
            var m = go.AddComponent<MeatCrumbs>();
            m.meatCrumbs = Make.Model("MeatCrumbs", go);
            m.fishCrumbs = Make.Model("FishCrumbs", go);
            return go;
        }

        static Shark Shark()
        {
            var go = Asset("Shark", "Shark");
            // The shark has a solid box but, unlike the beast, no Rigidbody.
            Make.Box(go, new Vector3(0.6f, 0.6f, 1.6f), new Vector3(0f, 0.3f, 0f), false);
            var s = go.AddComponent<Shark>();
            var model = Make.Model("Model", go);
            model.AddComponent<Animator>();
            s.jumpCurve = Make.Curve(0f, 0f, 0.5f, 1f, 1f, 0f);
            var range = Make.Go("AttackRange", go, 0f, 0.05f);
            range.AddComponent<MeshFilter>();
            range.AddComponent<MeshRenderer>();
            s.attackRange = range.AddComponent<AttackRange>();
            s.attackRange.normalMat = Make.Mat("RangeNormal");
            s.attackRange.lineMat = Make.Mat("RangeLine");
            return s;
        }

        static Fruit Fruit()
        {
            var go = Asset("Fruit", "Fruit");
            Make.Sphere(go, 0.4f, true, 0.4f);
            Make.Model("Model", go);
            return go.AddComponent<Fruit>();
        }

        static Monkey Monkey()
        {
            var go = Asset("Monkey");
            var m = go.AddComponent<Monkey>();
            Make.Model("Tree", go);
            // The body is tagged "Monkey" and raised 1.5 above the tree's origin; its capsule
            // spans 0 to 0.8 in the body's own space.
            m.monkey = Make.Tagged(Make.Model("MonkeyBody", go, 0f, 1.5f), "Monkey");
            m.monkey.AddComponent<Animator>();
            Make.Capsule(m.monkey, 0.3f, 0.8f, false);
            m.monkeyHead = Make.Go("Head", m.monkey, 0f, 0.7f).transform;
            m.monkeyHand = Make.Go("Hand", m.monkey, 0.3f, 0.4f).transform;
            m.banana = Make.Model("Banana", m.monkey, 0.3f, 0.4f);
            m.heartIcon = Make.Model("HeartIcon", m.monkey, 0f, 1.2f);
            // The stone starts at the hand's point (0.3, 0.4), like Hand and Banana. It is a child
            // of the body, with a frozen body and a solid sphere of radius 0.15.
            var stone = Make.Tagged(Make.Model("Stone", m.monkey, 0.3f, 0.4f), "MonkeyStone");
            Make.Body(stone);
            Make.Sphere(stone, 0.15f, false);
            m.stone = stone.AddComponent<MonkeyStone>();
            m.jumpDownCurve = Make.Curve(0f, 0f, 0.5f, 1f, 1f, 0f);
            return m;
        }

        static Tako Tako()
        {
            var go = Asset("Tako");
            var t = go.AddComponent<Tako>();
            t.model = Make.Model("Model", go);
            t.model.AddComponent<Animator>();
            for (int i = 0; i < 4; i++)
            {
                // Spreads the four hands evenly along x: (i - 1.5) * 0.4 gives -0.6, -0.2, 0.2 and
                // 0.6 for i from 0 to 3. Each hand has a trigger sphere; the hands are found by
                // tag and are not stored on the Tako.
                var hand = Make.Tagged(Make.Model("Hand" + i, t.model, (i - 1.5f) * 0.4f, 0.5f, -1f), "TakoHand");
                Make.Sphere(hand, 0.35f, true);
            }
            t.deadFX = Make.Go("DeadFX", go);
            t.deadFX.AddComponent<ParticleSystem>();
            // A model just above the ground (y 0.02) of which only the MeshRenderer is kept.
            t.areaQuad = Make.Model("AreaQuad", go, 0f, 0.02f).GetComponent<MeshRenderer>();
            return t;
        }

        static Cave Cave()
        {
            var go = Asset("Cave", "Cave");
            Make.Sphere(go, 0.8f, true, 0.5f);
            Make.Model("Model", go);
            return go.AddComponent<Cave>();
        }

        static Raft Raft()
        {
            var go = Asset("Raft", "Raft");
            // A trigger box 2.4 long centred 0.5 up, with its base on the origin. Forward and Back
            // at z ±1 and the seats at z ±0.8 all lie within its half-length of 1.2.
            Make.Box(go, new Vector3(1.6f, 1f, 2.4f), new Vector3(0f, 0.5f, 0f), true);
            var r = go.AddComponent<Raft>();
            Make.Model("Model", go);
            r.forward = Make.Go("Forward", go, 0f, 0f, 1f);
            r.back = Make.Go("Back", go, 0f, 0f, -1f);
            r.seat0 = Make.Go("Seat0", go, 0f, 0f, 0.8f);
            r.seat1 = Make.Go("Seat1", go, 0f, 0f, -0.8f);
            r.backSpeed = 8f;
            return r;
        }

        static Mermaid Mermaid()
        {
            // The heart is built as its own asset before the mermaid that refers to it.
            var heart = Asset("MermaidHeart", "MermaidHeart");
            Make.Sphere(heart, 0.3f, true, 0.5f);
            var h = heart.AddComponent<MermaidHeart>();
            h.heart = Make.Model("Heart", heart, 0f, 0.5f);

            var go = Asset("Mermaid");
            var m = go.AddComponent<Mermaid>();
            var model = Make.Model("Model", go);
            model.AddComponent<Animator>();
            m.singObj = Make.Model("Sing", go, 0f, 2f);
            m.stone0 = Make.Model("Stone", go, 0.345f, -0.71f);
            m.mermaidHeartPrefab = h;
            m.swimCurve = Make.Curve(0f, 0f, 0.5f, 1f, 1f, 0f);
            return m;
        }

        static Bomb Bomb()
        {
            var go = Asset("Bomb", "Bomb");
            Make.Sphere(go, 0.8f, true);
            var b = go.AddComponent<Bomb>();
            b.obj = Make.Model("Model", go);
            // The Animator sits on the model, and obj is that same model.
            b.anim = b.obj.AddComponent<Animator>();
            return b;
        }

        static Swirl Swirl()
        {
            var scrap = Asset("SwirlScrap", "SwirlScrap");
            var s = scrap.AddComponent<SwirlScrap>();
            // The scrap's Rigidbody is added directly rather than through Make.Body, so its
            // constraints stay at their default, unlike every other body built here.
            s.rigid = scrap.AddComponent<Rigidbody>();
            Make.Sphere(scrap, 0.2f, true);
            Make.Model("Model", scrap);

            var go = Asset("Swirl", "Swirl");
            Make.Sphere(go, 1f, true);
            var w = go.AddComponent<Swirl>();
            // Matches the radius-1 trigger sphere added just above.
            w.radius = 1f;
            w.scrapPrefab = s;
            w.swirlQuad = Make.Model("SwirlQuad", go);
            w.splash = Make.Go("Splash", go);
            w.splash.AddComponent<ParticleSystem>();
            return w;
        }

        static WordSign WordSign()
        {
            // A 400x120 rect at the centre, parented to the plain Transform of the root, with a
            // text filling the same size that starts empty.
            var rt = Make.Ui("WordSign", root, Make.Center, 0f, 0f, 400f, 120f);
            var sign = rt.gameObject.AddComponent<WordSign>();
            sign.text = Make.Text("Text", rt, "", Make.Center, 0f, 0f, 400f, 120f);
            return sign;
        }

        static HelpMeSign HelpMeSign()
        {
            var rt = Make.Ui("HelpMeSign", root, Make.Center, 0f, 0f, 300f, 200f);
            rt.gameObject.AddComponent<Animator>();
            var sign = rt.gameObject.AddComponent<HelpMeSign>();
            // Four children, Dir0 to Dir3, all the same size at the same spot, so they lie
            // stacked. Each holds an image and the same label, and childs[i] holds Dir i.
            sign.childs = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                var child = Make.Img("Dir" + i, rt, Make.Center, 0f, 0f, 300f, 200f);
                Make.Text("Text", child.transform, "救命!", Make.Center, 0f, 0f, 300f, 200f);
                sign.childs[i] = child.gameObject;
            }
            return sign;
        }
    }

    /// <summary>The rescuer model: two animated bodies, the outfits Rescuer.SetSkin looks up by name, arm bones.</summary>
    internal static class Person
    {
        /// <summary>
        /// Each outfit becomes an active child model of Model0, created in this order.
        /// </summary>
        static readonly string[] outfits =
        {
            "CH_FireFighter", "CH_Policeman", "CH_StreetMan", "CH_Prostitute", "CH_RiotCop", "CH_Pimp", "CH_Robber", "CH_Woman"
        };

        /// <summary>
        /// Model0 gets all eight outfits and stays active. Model1 gets a single model and is
        /// switched off last, so only Model0 shows. Each body gets its own bones, built while both
        /// bodies are still active.
        /// </summary>
        internal static void Build(GameObject owner, out GameObject model0, out GameObject model1, out Bones bones0, out Bones bones1)
        {
            model0 = Make.Go("Model0", owner);
            model0.AddComponent<Animator>();
            foreach (var outfit in outfits)
            {
                Make.Model(outfit, model0);
            }
            bones0 = Bones(model0);
            model1 = Make.Go("Model1", owner);
            model1.AddComponent<Animator>();
            Make.Model("MS_FemaleMedic", model1);
            bones1 = Bones(model1);
            model1.SetActive(false);
        }

        static Bones Bones(GameObject model)
        {
            // Spine is 1.1 up. The upper arms are ±0.2 to the side and 0.3 above it, so 1.4 above
            // the model's origin, and each lower arm is 0.3 forward of its upper arm.
            var spine = Make.Go("Spine", model, 0f, 1.1f).transform;
            var upperL = Make.Go("UpperArm_L", spine, -0.2f, 0.3f).transform;
            var upperR = Make.Go("UpperArm_R", spine, 0.2f, 0.3f).transform;
            return new Bones
            {
                spin = spine,
                upperArmL = upperL,
                lowerArmL = Make.Go("LowerArm_L", upperL, 0f, 0f, 0.3f).transform,
                upperArmR = upperR,
                lowerArmR = Make.Go("LowerArm_R", upperR, 0f, 0f, 0.3f).transform,
            };
        }
    }
}
