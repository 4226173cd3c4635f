namespace PetClient.ErrorCode
{
    public enum ErrorStatus
    {
        OK,
    }
}
