/*
 * Loads sprites, materials and animation prefabs from Unity Resources folders by joining a fixed
 * folder prefix with an id. Every public loader goes through LoadResource, so a missing asset logs
 * a warning and yields null instead of throwing, and callers must handle null.
 */
using UnityEngine;
using FENLEREN.Debugging;

namespace Battleship.UI
{
    public class ResourceManager
    {
        /// <summary>
        /// Each prefix ends with a slash because LoadResource appends the id directly; a prefix
        /// without it would merge the folder and file names.
        /// </summary>
        const string ANIMATION_BASE_PATH = "Animation/";
        const string TEXTURES_BASE_PATH = "Textures/";
        const string MATERIAL_BASE_PATH = "Material/";
        const string ARENA_PATH = "Textures/Arenas/";
        const string COMMANDER_PATH = "Textures/Commanders/";
        const string COMMANDER_REACTION_PATH = "Textures/Commanders/Reactions/";
        const string SHIP_PATH = "Textures/Ships/";
        const string ABILITY_PATH = "Textures/Abilities/";
        const string BADGE_PATH = "Textures/Badges/";
        const string PROFILE_PATH = "Textures/Profile/";
        const string SHOP_PATH = "Textures/Shop/";

        public static Sprite LoadArenaTexture(string arenaId)
        {
            return LoadResource<Sprite>(arenaId, ARENA_PATH);
        }

        public static Sprite LoadCommanderTexture(string commanderId)
        {
            return LoadResource<Sprite>(commanderId, COMMANDER_PATH);
        }

        public static Sprite LoadDefaultCommanderAvatarTexture()
        {
            // The default avatar is looked up under the badge folder, not the commander folder.
            var resourceId = "IconAvatar";
            return ResourceManager.LoadResource<Sprite>(resourceId, BADGE_PATH);
        }

        public static Sprite LoadCommanderAvatarTexture(string commanderId)
        {
            // Example: commander id abc loads Textures/Commanders/ABC_AVATAR; a null id throws
            // here before any lookup.
            var resourceId = $"{commanderId.ToUpper()}_AVATAR";
            return ResourceManager.LoadResource<Sprite>(resourceId, COMMANDER_PATH);
        }

        public static Sprite LoadCommanderReactionTexture(string commanderReactionId)
        {
            return LoadResource<Sprite>(commanderReactionId, COMMANDER_REACTION_PATH);
        }

        public static Sprite LoadAbilityTexture(string abilityId)
        {
            return LoadResource<Sprite>(abilityId, ABILITY_PATH);
        }

        public static Sprite LoadShipTexture(string shipId)
        {
            return LoadResource<Sprite>(shipId, SHIP_PATH);
        }

        public static Material LoadMaterial(string matName)
        {
            return LoadResource<Material>(matName, MATERIAL_BASE_PATH);
        }

        public static Sprite LoadBadgeTexture(string resourceName)
        {
            return LoadResource<Sprite>(resourceName, BADGE_PATH);
        }

        public static GameObject LoadAnimation(string resourceName)
        {
            return LoadResource<GameObject>(resourceName, ANIMATION_BASE_PATH);
        }

        public static Sprite LoadProfileTexture(string resourceName)
        {
            return LoadResource<Sprite>(resourceName, PROFILE_PATH);
        }

        public static Sprite LoadShopTexture(string resourceName)
        {
            return LoadResource<Sprite>(resourceName, SHOP_PATH);
        }

        /// <summary>
        /// Uses the general texture folder when no prefix is given; Resources paths leave out the
        /// file extension.
        /// </summary>
        public static T LoadResource<T>(string id, string specificPath = TEXTURES_BASE_PATH) where T : UnityEngine.Object
        {
            var resourcePath = string.Format("{0}{1}", specificPath, id);
            // Also returns null when the asset exists but is not of type T, which takes the
            // warning branch too.
            var foundResource = Resources.Load<T>(resourcePath);
            if (foundResource == null)
            {
                M.LogWarningF("ResourceManager", "Resource not found: {0}", resourcePath);
                return null;
            }
            return foundResource;
        }
    }
}
