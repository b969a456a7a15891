// Stand-in for the game's billing service (IapManager), written for this project: only the
// failure reasons that purchase callbacks name.
public class IapManager
{
    public enum BuyFailureReason { NotInitialized, UserCancelled, ProductUnavailable, Unknown }
}
