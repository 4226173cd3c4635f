/*
 * Carries the settings for one prop animation: a directory name, a position string, a style string
 * and a GifPlayHelper.ImgType. Each is a read-write property over a private field, with no
 * validation or change notification.
 */
using PetDesktopApp.Helper.GifAnimate;

namespace PetDesktopApp.Helper.EventBus
{
    /// <summary>
    /// 动效赋能信息
    /// </summary>
    public class UsePropToGIFInof
    {
        /// <summary>
        /// 目录名称
        /// </summary>
        private string propMotionName;
        /// <summary>
        /// 位置
        /// </summary>
        private string gifPosition;
        /// <summary>
        /// 样式
        /// </summary>
        private string gifStyle;

        /// <summary>
        /// Null until assigned; the strings are stored exactly as given, with no trimming or
        /// checks.
        /// </summary>
        public string PropMotionName
        {
            get
            {
                return propMotionName;
            }
            set
            {
                propMotionName = value;
            }
        }

        public string GIFPosition
        {
            get
            {
                return gifPosition;
            }
            set
            {
                gifPosition = value;
            }
        }

        public string GIFStyle
        {
            get
            {
                return gifStyle;
            }
            set
            {
                gifStyle = value;
            }
        }
        private GifPlayHelper.ImgType m_imgtype;
        /// <summary>
        /// Lower-case property over m_imgtype; until set, it holds the enum's default zero value.
        /// </summary>
        public GifPlayHelper.ImgType imgtype
        {
            get
            {
                return this.m_imgtype;
            }
            set
            {
                this.m_imgtype = value;
            }
        }
    }
}
