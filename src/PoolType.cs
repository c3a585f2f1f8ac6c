namespace Pool {
    /// <summary>
    /// Type_1: moving score, Type_2: bomb, Type_3: coin.
    /// </summary>
    public enum PoolType { Type_1, Type_2, Type_3 }
}
