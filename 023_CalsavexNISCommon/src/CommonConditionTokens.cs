/*
 * Shared token instances for building expressions. Token Equals compares type or bracket
 * direction, so these equal any other instance of the same kind.
 */
namespace Calsavex.NIS.Common
{
    public static class CommonConditionTokens
    {
        public static readonly NotOperator NotOperator = new NotOperator();
        public static readonly AndOperator AndOperator = new AndOperator();
        public static readonly OrOperator OrOperator = new OrOperator();
        public static readonly Bracket OpeningBracket = new Bracket(true);
        public static readonly Bracket ClosingBracket = new Bracket(false);
    }
}
