/*
 * Names every music track and sound effect the game can play, and each SAudioFile entry pairs one
 * of these names with its clip and volume. Values beginning with Music are tracks and values
 * beginning with Sound are effects.
 */
namespace Battleship.Audio
{
    /// <summary>
    /// Names of the game's music and sound effects. Scenes store the number, so new names go at
    /// the end.
    /// </summary>
    public enum EAudioFile
    {
        /// <summary>
        /// Values are numbered implicitly from zero in declaration order: MusicFrontend is 0,
        /// MusicInGame 1 and SoundAddEnergy 2. Inserting a name above another therefore shifts
        /// every stored number after it.
        /// </summary>
        MusicFrontend,
        MusicInGame,
        SoundAddEnergy,
        SoundBattleFeedbackBannerTransition,
        SoundButtonGeneralPress,
        SoundCarouselTicker,
        SoundCoinToss,
        SoundCollectingMedals,
        SoundCommandersBannerSlidingDown,
        SoundCountdown3,
        SoundCountdown5,
        SoundFiringAirstrike,
        SoundFiringArchers,
        SoundFiringBomb,
        SoundFiringBombardment,
        SoundFiringProjectiles,
        SoundFiringSalvo,
        SoundFiringShot,
        SoundFiringSurgicalStrike,
        SoundFiringTorpedo,
        SoundMineExploding,
        SoundMissWaterSplash,
        SoundMissionBarCompleted,
        SoundMissionBarIncreasing,
        SoundMissionReplacement,
        SoundOpponentsGridSwitching,
        SoundPegPlacement,
        SoundPickingShip,
        SoundPlacingMineAbility,
        SoundPlacingShip,
        SoundPlayerDraw,
        SoundPlayerVictory,
        SoundRankBadgeAppearing,
        SoundRankBadgeSwitching,
        SoundRankNumberChanging,
        SoundRankStarAddedToBadge,
        SoundRankUpCelebration,
        SoundRotatingShip,
        SoundScoreCounterWinner,
        SoundScoreLoser,
        SoundScoreWinner,
        SoundShipDestroyed,
        SoundShipHit,
        SoundSonarScanning
    }
}
