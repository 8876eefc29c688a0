namespace Quasaren.Pos
{
    /// <summary>
    /// State of a plate in a NUMBER-OK message ("State=..."). FT_ALL, in a condition, stands for
    /// any state.
    /// </summary>
    public enum NumberOkFrameType
    {
        None = 0,
        Detected,
        Updated,
        Lost,
        FT_ALL,

        ALLOW_ACCESS = FT_ALL
    }

    /// <summary>
    /// Direction of a car in a NUMBER-OK message (uMovementType / MovementType). In the colour
    /// and event settings, DIR_NONSPECIFIED (also named Both, ONE_WAY_IN_OUT, RIGHT) means that
    /// the direction is not checked.
    /// </summary>
    public enum NumberOkDirection
    {
        None = 0,
        Undefined,
        TryIn,
        In,
        TryOut,
        Out,
        DIR_NONSPECIFIED,

        Both = DIR_NONSPECIFIED,
        ONE_WAY_IN_OUT = DIR_NONSPECIFIED,
        RIGHT = DIR_NONSPECIFIED
    }

    /// <summary>
    /// The list a plate was found on (PassMode 0: black, 1 or 2: white). In the colour and event
    /// settings, ACT_NON_SPECIFIED (also named EmptyAllow, ACCESS, CONTROLLER_NEXT_ALLOW) means
    /// that the access is not checked.
    /// </summary>
    public enum NumberOkAccessor
    {
        ACT_NON_SPECIFIED = 0,
        Black,
        White,

        Deny = Black,
        Accept = White,
        EmptyAllow = ACT_NON_SPECIFIED,
        ACCESS = ACT_NON_SPECIFIED,
        CONTROLLER_NEXT_ALLOW = ACT_NON_SPECIFIED
    }
}
