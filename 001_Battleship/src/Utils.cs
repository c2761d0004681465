/*
 * Groups static helpers for game and UI code: enum conversion, raycast picking of grid cells and
 * ship compartments, shuffles driven by GameController.s_Random, rank and badge math, localized
 * text, purchase ownership, animation curves, popup animation and inactive instantiation.
 * Ownership answers combine IAPController metadata with the bundle table. A bundle counts as owned
 * when it was bought, when the season pass is owned, or when all its listed items are owned. An
 * item counts as owned when it was bought or when a bundle listing it was bought. The two bounce
 * curves are built on first request and cached in public static fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Battleship.Animation;
using Battleship.Data;
using Battleship.Data.Descriptor;
using Battleship.View;
using Battleship.View.Grid;
using I2.Loc;
using FENLEREN;
using FENLEREN.Debugging;
using FENLEREN.Purchasing;
using FENLEREN.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship
{
    public static class Utils
    {
        public static AnimationCurve s_AnimationCurveBounce;
        public static AnimationCurve s_AnimationCurveGlowBounce;

        /// <summary>
        /// Maps each bundle id to the item ids it grants. Item ids are lower-cased before being
        /// compared with product ids, so their casing here does not affect those checks.
        /// </summary>
        private static readonly Dictionary<string, string[]> m_ShopBundleItems = new Dictionary<string, string[]>
        {
            {
                "deal_gamepass", new[]
                {
                    "commander_VIK", "arena_BalticSea", "commander_AAF", "arena_ColossusBay", "commander_NPL",
                    "arena_StraitofGibraltar", "commander_RYN", "arena_DoverCliffs"
                }
            },

            {
                "pack_queens", new[]
                {
                    "commander_VIK", "arena_BalticSea", "commander_AAF", "arena_ColossusBay"
                }
            },

            {
                "pack_sails", new[]
                {
                    "commander_NPL", "arena_StraitofGibraltar", "commander_RYN", "arena_DoverCliffs"
                }
            },

            {"bundle_vik", new[] {"commander_VIK", "arena_BalticSea"}},
            {"bundle_npl", new[] {"commander_NPL", "arena_StraitofGibraltar"}},
            {"bundle_ryn", new[] {"commander_RYN", "arena_DoverCliffs"}},
            {"bundle_aaf", new[] {"commander_AAF", "arena_ColossusBay"}}
        };

        public static T ParseEnum<T>(string value)
        {
            // Enum.Parse is case-sensitive here and throws for a name not defined in T.
            return (T) Enum.Parse(typeof(T), value);
        }

        public static string EnumString<T>(int value)
        {
            // A value with no named member comes back as its number, e.g. "7".
            return Enum.ToObject (typeof(T), value).ToString();
        }

        public static Cell GetCellByScreenPosition(Camera camera, Vector2 position)
        {
            Ray ray = camera.ScreenPointToRay(position);
            RaycastHit hit;
            // Only colliders on the Grid layer are hit, at any distance. A miss, or a hit object
            // without a CellView, gives null.
            if (Physics.Raycast(ray, out hit, float.MaxValue, LayerMask.GetMask("Grid")))
            {
                GameObject go = hit.collider.gameObject;
                View.CellView cell = go.GetComponent<View.CellView>();

                if (cell != null)
                {
                    return cell.data;
                }
            }

            return null;
        }

        public static PlayerShipCompartmentView GetShipCompartmentByScreenPosition(Camera camera,
            Vector2 position)
        {
            Ray ray = camera.ScreenPointToRay(position);
            RaycastHit hit;
            // Picks the same way as for cells, but on the Ship layer, and returns the compartment
            // view itself.
            if (Physics.Raycast(ray, out hit, float.MaxValue, LayerMask.GetMask("Ship")))
            {
                GameObject go = hit.collider.gameObject;
                PlayerShipCompartmentView cell = go.GetComponent<PlayerShipCompartmentView>();

                if (cell != null)
                {
                    return cell;
                }
            }

            return null;
        }

        public static void Shuffle<T>(this IList<T> list)
        {
            int n = list.Count;
            // Fisher-Yates from the end: k is drawn from [0, n) before n drops, so the element at
            // the new n swaps with any earlier slot or with itself. For 3 items, the first pass
            // picks k in 0..2 and swaps that item into slot 2.
            while (n > 1)
            {
                int k = GameController.s_Random.Next(n);
                n--;
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        public static Coord[] CreatePatternFromAbility(Ability ability)
        {
            // Builds row-major offsets of an area[0] by area[1] block starting at (0,0), so area
            // {2,3} gives (0,0),(0,1),(0,2),(1,0),(1,1),(1,2). area needs at least two entries.
            Coord[] pattern = new Coord[ability.area[0] * ability.area[1]];
            int patternIndex = 0;
            for (int i = 0; i < ability.area[0]; ++i)
            {
                for (int u = 0; u < ability.area[1]; ++u)
                {
                    pattern[patternIndex] = new Coord(i, u);
                    patternIndex++;
                }
            }

            return pattern;
        }

        /// <summary>
        /// Returns data path
        /// </summary>
        public static string GetDataPath()
        {
            // The path ends in a slash, so callers can append a file name directly.
            return string.Format("{0}/DataCache/", Application.persistentDataPath);
        }

        public static void CreateDirectoryIfNotExists(string path)
        {
            if (!Directory.Exists(path))
            {
                // CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Gets the arena name from arena id
        /// </summary>
        public static string GetArenaNameFromId(string id)
        {
            StringBuilder stringBuilder = new StringBuilder();

            char[] chars = id.ToCharArray();

            for (int i = 0, count = chars.Length; i < count; i++)
            {
                // Puts a space before each capital letter except the first character, e.g.
                // "DoverCliffs" becomes "Dover Cliffs". Each capital in a run gets its own space,
                // so "ABc" becomes "A Bc".
                if (char.IsUpper(chars[i]) && (i > 0))
                {
                    stringBuilder.Append(" ");
                }

                stringBuilder.Append(chars[i]);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Gets the rank from medals, along with the medals earned in the
        /// current rank and the medals needed to rank up
        /// </summary>
        public static int GetRankProgressFromMedals(int medals, out int currentRankMedals, out int medalsToRankUp)
        {
            int currentRank = 1;

            // Rank thresholds start at 2 medals, and the gap to the next rank grows by one on
            // every even rank: rank 2 at 2, rank 3 at 5, rank 4 at 8, rank 5 at 12, rank 6 at 16,
            // rank 7 at 21.
            int countingVariable = 2; // Offset to keep track of # of medals

            currentRankMedals = medals % countingVariable;

            medalsToRankUp = countingVariable;

            // Below the first threshold the player is rank 1, with all medals counted toward a gap
            // of 2.
            if (medals < countingVariable)
            {
                return currentRank;
            }

            int prevCheckpoint = countingVariable;

            int checkPoint = 2;

            while (checkPoint <= medals)
            {
                currentRank++;

                if (currentRank % 2 == 0)
                {
                    countingVariable++;
                }

                prevCheckpoint = checkPoint;

                checkPoint += countingVariable;
            }

            // E.g. with 6 medals the loop passes 2 and 5 and stops at 8, giving rank 3 with 6 - 5
            // = 1 medal into a gap of 3. medalsToRankUp is the whole gap of the current rank, not
            // the part still remaining.
            currentRankMedals = medals - prevCheckpoint;
            medalsToRankUp = countingVariable;

            return currentRank;
        }

        /// <summary>
        /// Converts rank to badge name
        /// </summary>
        public static string GetBadgeNameForRank(int rank)
        {
            return string.Format("IconBadge_{0}", rank.ToString());
        }

        public static int GetBadgeStarsForRank(int rank)
        {
            // Stars cycle from 1 to 5 with rank, and every multiple of 5 shows 5: rank 7 gives 2,
            // rank 10 gives 5.
            return rank % 5 == 0 ? 5 : rank % 5;
        }

        /// <summary>
        /// Create a randomized array index
        /// </summary>
        public static int[] RandomisedIndexArray(int size)
        {
            // A negative size returns null, and zero gives an empty array.
            if (size < 0)
            {
                return null;
            }

            int[] values = new int[size];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = i;
            }

            int inArrayPosition = values.Length;
            while (inArrayPosition > 1)
            {
                int pickedIndex = GameController.s_Random.Next(inArrayPosition);
                inArrayPosition--;
                // Uses the same backward shuffle as Shuffle but skips the swap when an index is
                // drawn against itself. Both draw from GameController.s_Random, so the order also
                // depends on every earlier draw from it.
                if (pickedIndex != inArrayPosition)
                {
                    int itemSwapHolder = values[pickedIndex];
                    values[pickedIndex] = values[inArrayPosition];
                    values[inArrayPosition] = itemSwapHolder;
                }
            }

            return values;
        }

        public static string GetTranslation(string term, bool applyParameters = false)
        {
            string translation = string.Empty;
            // On a missing term only a warning is logged, and the caller gets whatever the out
            // parameter holds after the failed lookup.
            if (!LocalizationManager.TryGetTranslation(term,
                out translation, true, 0, true, applyParameters))
            {
                M.LogWarningF("Localization", "Missing localization key: '{0}'", term);
            }

            return translation;
        }

        /// <summary>
        /// Gets the available arenas - to be used for the homescreen
        /// </summary>
        /// <returns>The available arenas.</returns>
        public static string[] GetAvailableArenas()
        {
            string[] allArenas = DataStore.ListPossibleArenas();

            List<string> availableArenas = new List<string>();
            for (int i = 0; i < allArenas.Length; i++)
            {
                // Arenas without product metadata are free and are always listed. The others need
                // IsOwned on their lower-cased product id, e.g. "arena_balticsea". Ownership here
                // does not go through the bundle checks of CheckIapOwned.
                ProductMetadata meta = IAPController.Instance.GetProductMetadata("arena_" + allArenas[i].ToLower());
                if (meta == null || IAPController.Instance.IsOwned(meta))
                {
                    availableArenas.Add(allArenas[i]);
                }
            }

            return availableArenas.ToArray();
        }

        /// <summary>
        /// Gets the available commanders - to be used for the homescreen
        /// </summary>
        /// <returns>The available commanders.</returns>
        public static string[] GetAvailableCommanders()
        {
            string[] allCommanders = DataStore.ListPossibleCommanders();

            List<string> availableCommanders = new List<string>();
            foreach (string commander in allCommanders)
            {
                // Commanders follow the same rule, with the "commander_" prefix.
                ProductMetadata meta = IAPController.Instance.GetProductMetadata("commander_" + commander.ToLower());
                if (meta == null || IAPController.Instance.IsOwned(meta))
                {
                    availableCommanders.Add(commander);
                }
            }

            return availableCommanders.ToArray();
        }

        public static AnimationCurve GetAnimationCurveBounce()
        {
            // The curve is built once and cached. The field is public, so anything assigned to it
            // elsewhere is returned instead.
            if (s_AnimationCurveBounce != null)
            {
                return s_AnimationCurveBounce;
            }

            AnimationCurve animCurve = new AnimationCurve();
            animCurve.AddKey(new Keyframe(0f, 0f));
            animCurve.keys[0].inTangent = 1f;

            // The middle key overshoots to 1.15 at time 0.75 and the last key settles at 1, which
            // gives the bounce.
            animCurve.AddKey(new Keyframe(.75f, 1.15f));
            animCurve.keys[1].inTangent = 0f;

            animCurve.AddKey(new Keyframe(1f, 1f));
            animCurve.keys[2].inTangent = -1f;

            s_AnimationCurveBounce = animCurve;

            return animCurve;
        }

        /// <summary>
        /// Gets the cached bounce curve used for the HP glow
        /// </summary>
        public static AnimationCurve GetAnimationCurveBounceHPGlow()
        {
            if (s_AnimationCurveGlowBounce != null)
            {
                return s_AnimationCurveGlowBounce;
            }

            List<float[]> list = new List<float[]>();
            list.Add(new float[] {0f, 0f});
            // Rises to 1.1 at time 0.75 and ends at 0.5 rather than 1.
            list.Add(new float[] {.75f, 1.1f});
            list.Add(new float[] {1f, .5f});

            s_AnimationCurveGlowBounce = GetAnimationCurve(list);

            return s_AnimationCurveGlowBounce;
        }

        /// <summary>
        /// Gets an animation curve where animationCurveValues[][0] stores the X index,
        /// animationCurveValues[][1] stores the Y index, and an optional third value in
        /// the array stores the tangent for that position. The first and last keys get
        /// their tangent from the direction of the neighbouring key
        /// </summary>
        public static AnimationCurve GetAnimationCurve(List<float[]> keyValuePairs)
        {
            // Construct the curve
            AnimationCurve animCurve = new AnimationCurve();
            // Needs at least two entries, since the first key reads entry i + 1. AddKey keeps keys
            // sorted by time, so keys[i] lines up with entry i only when entries come in ascending
            // time order.
            for (int i = 0; i < keyValuePairs.Count; i++)
            {
                float[] keyValuePair = keyValuePairs[i];
                animCurve.AddKey(new Keyframe(keyValuePair[0], keyValuePair[1]));
                float tangent = keyValuePair.Length == 3 ? keyValuePair[2] : 0;

                // Set tangents
                if (i == 0)
                {
                    // The first and last keys ignore any third value. The first gets 1 if the next
                    // value is higher, else -1, and the last gets -1 if the previous value is
                    // higher, else 1. For the HP glow list, 0 then 1.1 gives 1, and 1.1 then 0.5
                    // gives -1.
                    tangent = keyValuePairs[i + 1][1] > keyValuePair[1]
                        ? 1f
                        : -1f;
                }

                else if (i == (keyValuePairs.Count - 1))
                {
                    tangent = keyValuePairs[i - 1][1] > keyValuePair[1]
                        ? -1f
                        : 1f;
                }

                // Set the new tangent
                animCurve.keys[i].inTangent = tangent;
            }

            return animCurve;
        }

        /// <summary>
        /// Animates the popup - displaying the popup based on the default parameters
        /// </summary>
        /// <param name="popupRoot">Popup root.</param>
        /// <param name="duration">Duration.</param>
        public static void AnimatePopup(GameObject popupRoot, float duration = 0.5f)
        {
            // The popup
            Transform popup = popupRoot.transform.Find("Content/Popup");

            // The animation curve
            AnimationCurve curve = GetAnimationCurveBounce();

            // Start with scale 0
            popup.localScale = Vector3.zero;
            // Scale is zeroed before activation so the popup first appears at scale 0. The root
            // must contain a Content/Popup child, or Find returns null.
            popupRoot.gameObject.SetActive(true);

            LeanTween
                .value(popup.gameObject, 0f, 1f, duration)
                .setOnUpdate(delegate(float val)
                {
                    // The tween drives a 0-to-1 parameter through the bounce curve, so the scale
                    // reaches 1.15 where the parameter is 0.75 and ends at 1.
                    popup.localScale = Vector3.one * curve.Evaluate(val);
                });
        }

        /// <summary>
        /// Instantiates a prefab, but already disables it to prevent
        /// onEnable and awake from executing
        /// </summary>
        /// <returns>The disabled instance.</returns>
        /// <param name="prefab">Prefab.</param>
        /// <param name="parent">Parent.</param>
        public static GameObject InstantiateDisabled(this GameObject prefab, Transform parent = null)
        {
            bool prefabWasActive = prefab.activeSelf;
            // Deactivating the source first makes Instantiate produce an inactive copy, so Awake
            // and OnEnable do not run on it yet. The source's own state is restored right after,
            // and the caller must activate the copy.
            prefab.SetActive(false);
            GameObject go = UnityEngine.Object.Instantiate(prefab, parent);
            prefab.SetActive(prefabWasActive);
            go.SetActive(false);

            return go;
        }

        /// <summary>
        /// Instantiates the disabled.
        /// </summary>
        /// <returns>The component on the disabled instance.</returns>
        /// <param name="prefab">Prefab.</param>
        /// <param name="parent">Parent.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static T InstantiateDisabled<T>(this GameObject prefab, Transform parent = null) where T : Component
        {
            GameObject go = prefab.InstantiateDisabled(parent);

            // The component is fetched or added while the instance is inactive, so its Awake waits
            // until the instance is enabled.
            T comp = go.GetComponent<T>();
            // An existing T on the instance is returned, and one is added only when there is none.
            if (comp == null)
            {
                comp = go.AddComponent<T>();
            }

            return comp;
        }

        /// <summary>
        /// Returns the first name of a player name. This deals mainly with
        /// Facebook names and standardizing it
        /// </summary>
        /// <returns>The first name.</returns>
        /// <param name="n">N.</param>
        /// <param name="maxChars">Max chars.</param>
        public static string StandardizeFBDisplayName(string n, int maxChars = -1)
        {
            if (string.IsNullOrEmpty(n))
            {
                M.LogError("Utils", "Got null or empty string when trying to handle player name");
                return string.Empty;
            }

            // Returns the text before the first space, e.g. "First Last" gives "First". A name
            // without spaces comes back whole.
            string[] splitN = n.Split(new char[] {' '});
            return splitN[0];
        }

        /// <summary>
        /// We can always assume that the special ability is always on the 5th
        /// ship
        /// </summary>
        public static AbilityDesc GetSpecialAbilityFromFleetDescriptor(FleetDesc fd)
        {
            // Fleet ids containing "_CLA" have no special ability. For any other fleet, there must
            // be at least five ships, and the first ability of the fifth ship is returned, or null
            // if that ship has no ability array.
            if (fd.id.Contains("_CLA"))
            {
                return null;
            }

            AbilityDesc[] abilities = fd.ships[4].abilities;

            if (abilities != null)
            {
                return abilities[0];
            }

            return null;
        }

        /// <summary>
        /// Lists the available bundles from the shop bundle table
        /// </summary>
        public static string[] ListAvailableBundles()
        {
            return new List<string>(m_ShopBundleItems.Keys)
                .ToArray();
        }

        /// <summary>
        /// Checks whether player has purchased an IAP item
        /// </summary>
        public static bool CheckIapOwned(string id)
        {
            bool owned = false;

            // Routing is by substring, so any id containing gamepass, pack or bundle is checked as
            // a bundle and everything else as a single product.
            if (id.Contains("gamepass") || id.Contains("pack") || id.Contains("bundle"))
            {
                owned = _OwnsBundle(id);
            }
            else
            {
                owned = _OwnsProduct(id);
            }

            return owned;
        }

        private static bool _OwnsProduct(string productId)
        {
            bool owned = false;

            ProductMetadata itemMeta = IAPController.Instance.GetProductMetadata(productId);
            if (itemMeta == null)
            {
                return false;
            }

            // First, check if this is owned
            owned = IAPController.Instance.IsOwned(itemMeta);
            // The item was not bought directly, so every bundle in the table is tried until one
            // grants it. E.g. for "commander_vik", pack_queens lists "commander_VIK", which
            // lower-cases to a match, so owning pack_queens makes the commander owned.
            if (!owned)
            {
                ProductMetadata bundleParent;

                IEnumerator<string> iter = m_ShopBundleItems.Keys.GetEnumerator();
                while (!owned && iter.MoveNext())
                {
                    bundleParent = IAPController.Instance.GetProductMetadata(iter.Current);

                    // Got season pass
                    if (bundleParent.product_id == "season_pass")
                    {
                        bool bundleOwned = IAPController.Instance.IsOwned(bundleParent);

                        if (bundleOwned)
                        {
                            owned = true;
                        }
                    }
                    else
                    {
                        // Or, check if it's a bundle
                        string[] bundleItems = Utils.GetBundleItems(iter.Current);

                        if (bundleItems != null)
                        {
                            for (int i = 0, count = bundleItems.Length; i < count; ++i)
                            {
                                if (bundleItems[i].ToLower() == itemMeta.product_id)
                                {
                                    bool bundleOwned = IAPController.Instance.IsOwned(bundleParent);

                                    if (bundleOwned)
                                    {
                                        owned = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                } // while
            } // !owned

            return owned;
        }

        private static bool _OwnsBundle(string bundleId)
        {
            ProductMetadata bundlerMeta = IAPController.Instance.GetProductMetadata(bundleId);
            if (bundlerMeta != null)
            {
                bool owned = IAPController.Instance.IsOwned(bundlerMeta);

                // owns season pass, get the other games
                ProductMetadata seasonPass = IAPController.Instance.GetProductMetadata("season_pass");
                bool ownsSeasonPass = seasonPass != null && IAPController.Instance.IsOwned(seasonPass);
                // Buying the bundle itself, or owning the season pass, is enough.
                if (ownsSeasonPass || owned)
                {
                    return true;
                }

                string[] bundleItems = Utils.GetBundleItems(bundleId);

                if (bundleItems != null)
                {
                    // Otherwise the bundle counts as owned only if each listed item is owned,
                    // directly or through another bundle. E.g. bundle_vik is owned once both
                    // commander_VIK and arena_BalticSea are, for instance through pack_queens. A
                    // bundle id that has metadata but no table entry returns false.
                    for (int i = 0, count = bundleItems.Length; i < count; ++i)
                    {
                        if (!_OwnsProduct(bundleItems[i].ToLower()))
                        {
                            return false;
                        }
                    }

                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Gets bundle items for a bundle id
        /// </summary>
        public static string[] GetBundleItems(string bundleId)
        {
            string[] retItems = null;
            m_ShopBundleItems.TryGetValue(bundleId, out retItems);
            // Unknown ids log a warning and return null, which the ownership checks either skip or
            // treat as not owned.
            if (retItems == null)
            {
                M.LogWarningF("Utils", "Failed to get bundle [{0}] items", bundleId);
            }

            return retItems;
        }

        public static string Join(this string[] array, string joiner)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Puts the separator only between items, e.g. {"a","b","c"} with ", " gives "a, b, c".
            // An empty array gives an empty string.
            int arrayLength = array.Length;

            for (int i = 0; i < arrayLength; ++i)
            {
                stringBuilder.Append(array[i]);

                // So we don't have extra joinere at the end
                if (i < (arrayLength - 1))
                {
                    stringBuilder.Append(joiner);
                }
            }

            return stringBuilder.ToString();
        }

        public static string GetSpecialAbilityDescription(AbilityDesc abilityDesc, string localizationTab)
        {
            string description = string.Empty;

            // An ability with no area is described as "1", otherwise as area[0] and area[1] joined
            // by "x", e.g. {2,3} gives "2x3".
            string areaString = abilityDesc.area == null
                ? "1"
                : string.Format("{0}x{1}", abilityDesc.area[0],
                    abilityDesc.area[1]);

            string translation =
                Utils.GetTranslation(localizationTab + "/Ability/" + abilityDesc.name + "/DescriptionMenu");

            // Update damage text per ability
            if (abilityDesc.id == "BM")
            {
                // Each ability id fills the translation's placeholders differently: BM gets the
                // area string, PS the accuracy, SV the accuracy twice, and AC "1" plus accuracy -
                // 1. E.g. accuracy 3 gives {0} = 1 and {1} = 2. string.Format throws if the text
                // refers to more placeholders than are supplied.
                description = string.Format(translation, areaString);
            }
            else if (abilityDesc.id == "PS")
            {
                description = string.Format(translation, abilityDesc.accuracy);
            }
            else if (abilityDesc.id == "SV")
            {
                description = string.Format(translation, abilityDesc.accuracy, abilityDesc.accuracy);
            }
            else if (abilityDesc.id == "AC")
            {
                description = string.Format(translation, "1", abilityDesc.accuracy - 1);
            }
            else
            {
                description = translation;
            }

            return description;
        }

        public static Image CreateGridPreviewImage(Transform parent, float margin)
        {
            GameObject imageSqrGO = new GameObject();
            imageSqrGO.transform.SetParent(parent);
            imageSqrGO.transform.localScale = Vector3.one;

            Image img = imageSqrGO.AddComponent<Image>();
            img.name = "image";
            img.raycastTarget = false;

            // Anchors span the whole parent and the offsets pull each edge in by margin, so margin
            // 4 leaves a 4-unit inset on all four sides. raycastTarget is off, which keeps the
            // image from catching UI clicks.
            img.rectTransform.anchorMin = Vector2.zero;
            img.rectTransform.anchorMax = Vector2.one;
            img.rectTransform.offsetMin = Vector2.one*margin;
            img.rectTransform.offsetMax = Vector2.one*-margin;

            return img;
        }
    }
}
