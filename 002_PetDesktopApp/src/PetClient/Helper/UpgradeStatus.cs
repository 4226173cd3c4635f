namespace PetClient.Helper
{
    public enum UpgradeStatus
    {
        Loading,
        Grading,
        GradeSuccess,
        GradeFailed,
    }
}
