/*
 * Combines the pet's behavior, emotion, location and user operation into one packed integer and
 * turns each change into a Live2D web command. The four Behavior managers call the Change methods
 * from their setters; each writes its field into the nested PetStatus and pushes a motion or
 * expression command. The Get methods unpack the fields back into enums, and
 * GetCurrentStatusString joins their lowercase names into an animation file name. The static
 * Location string carries the last location into later behavior commands.
 */
using PetDesktopApp.Helper.Status.Behavior;
using PetDesktopApp.Web;
using System;

namespace PetDesktopApp.Helper.Status
{
    public class PetStatusManager
    {
        PetStatus _Status;
        String _CurrentFileName = "";

        //C# 懒加载单例
        private static readonly Lazy<PetStatusManager> instance = new Lazy<PetStatusManager>(() => new PetStatusManager());//()表示调用构造函数,get取值

        /// <summary>
        /// Prefix for behavior motion commands; ChangePetLocation overwrites it with the location's
        /// enum name, so CENTER gives motion commands such as CENTER_BREATHING.
        /// </summary>
        public static String Location = "CENTER";//用于放置在啥位置

        /// <summary>
        /// Packs four fields into one int, one byte each, so for behavior 1, emotion 2, location 3
        /// and operation 4 the value is 0x01020304. Each setter clears only its own byte with the
        /// inverted mask before ORing in the shifted value, so the other fields survive as long as
        /// the value fits in eight bits.
        /// </summary>
        public class PetStatus
        {
            public int _status;

            // 定义位移
            private const int BehaviorShift = 24;
            private const int EmotionShift = 16;
            private const int LocationShift = 8;
            private const int OperationShift = 0; // 没有必要位移

            // 定义掩码
            private const int BehaviorMask = unchecked((int)0xFF000000); // 24-31位
            private const int EmotionMask = 0x00FF0000; // 16-23位
            private const int LocationMask = 0x0000FF00; // 8-15位
            private const int OperationMask = 0x000000FF; // 0-7位

            /// <summary>  
            /// 设置桌宠状态  
            /// </summary>  
            /// <param name="behavior"></param>  
            public void SetBehavior(int behavior)
            {
                _status = (_status & ~BehaviorMask) | (behavior << BehaviorShift);
            }

            /// <summary>  
            /// 设置桌宠情绪  
            /// </summary>  
            /// <param name="emotion"></param>  
            public void SetEmotion(int emotion)
            {
                _status = (_status & ~EmotionMask) | (emotion << EmotionShift);
            }

            /// <summary>  
            /// 设置桌宠位置  
            /// </summary>  
            /// <param name="location"></param>  
            public void SetLocation(int location)
            {
                _status = (_status & ~LocationMask) | (location << LocationShift);
            }

            /// <summary>  
            /// 设置操作  
            /// </summary>  
            /// <param name="operation"></param>  
            public void SetOperation(int operation)
            {
                _status = (_status & ~OperationMask) | operation;
            }

            public int GetBehavior()
            {
                return (_status & BehaviorMask) >> BehaviorShift;
            }

            public int GetEmotion()
            {
                // Example: 0x01020304 masked with 0x00FF0000 gives 0x00020000, which shifted right
                // by 16 yields emotion 2.
                return (_status & EmotionMask) >> EmotionShift;
            }

            public int GetLocation()
            {
                return (_status & LocationMask) >> LocationShift;
            }

            public int GetOperation()
            {
                return (_status & OperationMask); // 直接获取，因为不需要位移
            }
        }

        private PetStatusManager()
        {
            // The packed value starts at zero; the managers' default states are not written here
            // until one of their setters runs.
            _Status = new PetStatus();
        }

        public static PetStatusManager Instance => instance.Value;

        /// <summary>
        /// 改变桌宠的行为
        /// </summary>
        /// <param name="petBehavior"></param>
        public void ChangePetBehavior(PetBehavior petBehavior)
        {
            _Status.SetBehavior(Convert.ToInt32(petBehavior));
            // The command combines the current Location with the behavior name, so the motion
            // played depends on the last location set.
            Live2DWebCmdManager.Instance.Push(new Helper.EventBus.Live2DWebCmd() { MotionCmd = Location + "_" + petBehavior });
        }

        /// <summary>
        /// 改变桌宠的情绪
        /// </summary>
        /// <param name="petEmotions"></param>
        public void ChangePetEmotion(PetEmotions petEmotions)
        {
            _Status.SetEmotion(Convert.ToInt32(petEmotions));
            // Emotions drive the expression command, while behaviors, operations and locations all
            // use MotionCmd.
            Live2DWebCmdManager.Instance.Push(new Helper.EventBus.Live2DWebCmd() { ExpressionCmd = petEmotions.ToString() });
        }

        /// <summary>
        /// 改变桌宠的用户行为
        /// </summary>
        /// <param name="userBehavior"></param>
        public void ChangePetOperation(UserBehavior userBehavior)
        {
            _Status.SetOperation(Convert.ToInt32(userBehavior));
            Live2DWebCmdManager.Instance.Push(new Helper.EventBus.Live2DWebCmd() { MotionCmd = userBehavior.ToString() });
        }

        /// <summary>
        /// 改变桌宠的地点
        /// </summary>
        /// <param name="petLocation"></param>
        public void ChangePetLocation(PetLocationStatus petLocation)
        {
            // The location motion is pushed before Location is updated, so only later behavior
            // commands use the new prefix.
            Live2DWebCmdManager.Instance.Push(new Helper.EventBus.Live2DWebCmd() { MotionCmd = petLocation.ToString() });
            Location = petLocation.ToString();
            _Status.SetLocation(Convert.ToInt32(petLocation));
        }
        /// <summary>
        /// 获取桌宠地点
        /// </summary>
        /// <returns></returns>
        public PetLocationStatus GetPetLocation()
        {
            // Enum.ToObject accepts any number, so a byte with no named member yields a value
            // whose ToString is the digits.
            return (PetLocationStatus)Enum.ToObject(typeof(PetLocationStatus), _Status.GetLocation());
        }
        /// <summary>
        /// 获取桌宠情绪
        /// </summary>
        /// <returns></returns>
        public PetEmotions GetPetEmotion()
        {
            return (PetEmotions)Enum.ToObject(typeof(PetEmotions), _Status.GetEmotion());
        }
        /// <summary>
        /// 获取桌宠行为
        /// </summary>
        /// <returns></returns>
        public UserBehavior GetPetOperation()
        {
            return (UserBehavior)Enum.ToObject(typeof(UserBehavior), _Status.GetOperation());
        }
        /// <summary>
        /// 获取桌宠的状态
        /// </summary>
        /// <returns></returns>
        public PetBehavior GetPetBehavior()
        {
            return (PetBehavior)Enum.ToObject(typeof(PetBehavior), _Status.GetBehavior());
        }
        /// <summary>
        /// 清理文件名
        /// </summary>
        public void ClearAnimationSet()
        {
            _CurrentFileName = "";
        }
        /// <summary>
        /// 获取渲染的文件名
        /// </summary>
        /// <returns></returns>
        public string GetAnimationPicFileName()
        {
            // Recomputes the name from the packed fields on every call; the field only keeps the
            // last result, and ClearAnimationSet empties it.
            _CurrentFileName = GetCurrentStatusString();

            Log.LogUtil.LogInfo("Current Status Is : " + _CurrentFileName, true);
            return _CurrentFileName;
        }

        /// <summary>  
        /// 格式化枚举为字符串  
        /// </summary>  
        /// <returns></returns>  
        public string GetCurrentStatusString()
        {
            string location = GetPetLocation().ToString().ToLower();
            string emotion = GetPetEmotion().ToString().ToLower();
            string operation = GetPetOperation().ToString().ToLower();
            string behavior = GetPetBehavior().ToString().ToLower();
            // The order is operation, location, emotion, behavior, so UserBehavior NORMAL,
            // PetLocationStatus CENTER, PetEmotions NORMAL and PetBehavior BREATHING give
            // normal_center_normal_breathing.
            return string.Format("{0}_{1}_{2}_{3}", operation, location, emotion, behavior);
        }
    }
}
