namespace GalviTia.Data {
    /// <summary>
    /// 单词过滤规则，返回 false 时丢弃该词
    /// </summary>
    public interface IWordfilterRule {
        bool Filter(ref string word);
    }
}
