namespace GalviTia.Data {
    /// <summary>
    /// 词行过滤规则，返回 false 时丢弃该行
    /// </summary>
    public interface ILinefilterRule {
        bool Filter(ref string line);
    }
}
