/*
 * Plain data record that pairs a pose id with a tracking event name and a source string.
 */
using PetClient.Helper;

namespace PetDesktopApp.Helper.GifAnimate
{
    public class GifConfig
    {
        //姿态id
        public int GifId { get; set; }
        //对应出现的埋点
        public string VolcTrackEvent { get; set; }
        // 姿态源信息
        public string Source { get; set; }

    }


}
