/// <summary>
/// Results-screen steps numbered in order, mixing delays with display steps from InitialDelay at 0
/// to Done at 14, while Invalid at -1 sits outside that run.
/// </summary>
public enum ResultsDisplayState
{
    Invalid = -1,
    InitialDelay = 0,
    ScoreToTimeLeftDelay = 1,
    TimeLeftToBonusTimeDelay = 2,
    BonusTimeDelay = 3,
    DisplayingBonusTime = 4,
    TotalScoreHeadingDelay = 5,
    DisplayingTotalScoreHeading = 6,
    TotalScoreValueDelay = 7,
    DisplayingTotalScoreValue = 8,
    TotalScoreToMedalDelay = 9,
    DisplayingMedal = 10,
    MedalToEnableButtonsDelay = 11,
    ShowingAwards = 12,
    EnableButtons = 13,
    Done = 14,
}
