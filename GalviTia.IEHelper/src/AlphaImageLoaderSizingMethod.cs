namespace GalviTia.IEHelper
{
    public enum AlphaImageLoaderSizingMethod
    {
        Image = 0,
        Crop = 1,
        Scale = 2,//重置图片大小以适应对象的宽度和高度的属性
    }
}
