namespace GalviTia.Data {
    /// <summary>
    /// 网页词过滤规则，foreignWords[0] 为主词，返回 false 时丢弃
    /// </summary>
    public interface IForeignWordfilterRule {
        bool Filter(string[] foreignWords, out string[] words);
    }
}
