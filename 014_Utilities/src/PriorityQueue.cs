public enum PriorityQueue
{
    High = 0,
    Medium = 1,
    Low = 2
}
