namespace Welvalin.Tutorial
{
    public enum TutorialType
    {
        LaunchBallAndUsePaddleTutorial = 0,
        FarmAndQuestPanelTutorial = 1,
        BombingSpellTutorial = 2,
        FacebookTutorial = 3,
        EnoughConsumableToBuildElixirFarmTutorial = 4
    }
}
