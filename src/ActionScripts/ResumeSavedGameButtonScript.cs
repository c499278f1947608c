public class ResumeSavedGameButtonScript : BaseButtonActionScript {

    public override bool MeetsRestrictions() {
        return BGUtilities.IsGameSaved();
    }
}
