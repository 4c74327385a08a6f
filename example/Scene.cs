using System.Collections.Generic;
using PRIVINO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Handles on the built scene for the program and the tests: the systems, the key objects, and
    /// the buttons by their readable names.
    /// </summary>
    public class Scene
    {
        public GameEngine Engine;
        public PlayerVals PlayerVals;
        public GUIController Gui;
        public FollowCamera Camera;
        public Camera MainCamera;
        public Camera GuiCamera;
        public AquariumContainer Worlds;
        public BoostersContainer Boosters;
        public SoundEngine Sound;
        public AttackHandler Attack;
        public AdvertsManager Adverts;
        public Tutorial Tutorial;
        public BurstManager Burst;
        public TimedItem SpinTimer, AttackTimer, IncomeTimer;
        public EventSystem EventSystem;
        public GraphicRaycaster Raycaster;
        public readonly List<GameObject> Roots = new List<GameObject>();
        public readonly List<FishData> Kinds = new List<FishData>();

        /// <summary>
        /// A button's readable name: its GameObject's name, or for a button on a card (a prefab
        /// clone) the card's data name, then "/" and the button's own name when it is not the card.
        /// </summary>
        public static string NameOf(Button b)
        {
            var card = b.GetComponentInParent<Card>();
            if (card == null || card.getData() == null) return b.gameObject.name;
            string data = card.getData().gameObject.name;
            return card.gameObject == b.gameObject ? data : data + "/" + b.gameObject.name;
        }

        /// <summary>The buttons a player can press now (active, enabled, on a shown screen), by name.</summary>
        public SortedDictionary<string, Button> Buttons()
        {
            var r = new SortedDictionary<string, Button>();
            foreach (var b in Gui.GetComponentsInChildren<Button>())
            {
                // A button on a hidden (or hiding) screen can't be reached.
                var canvas = b.GetComponentInParent<UICanvas>();
                if (b.enabled && (canvas == null || canvas.isVisible())) r[NameOf(b)] = b;
            }
            return r;
        }

        /// <summary>Clicks a button as the EventSystem does on a pointer click; false when no such button can be pressed.</summary>
        public bool Press(string name)
        {
            if (!Buttons().TryGetValue(name, out var b)) return false;
            b.onClick.Invoke();
            return true;
        }

        /// <summary>The GUI canvases now shown.</summary>
        public List<string> VisibleScreens()
        {
            var r = new List<string>();
            foreach (var c in Gui.GetComponentsInChildren<UICanvas>())
                if (c.isVisible()) r.Add(c.CanvasName);
            return r;
        }

        public FishData Kind(string name) => Kinds.Find(k => k.gameObject.name == name);

    }
}
