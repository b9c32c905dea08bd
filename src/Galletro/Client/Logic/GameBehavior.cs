/*
 * Base behavior that does nothing: Initilize succeeds, Step is empty and IsFinish reports done at
 * once, so subclasses override only what they need.
 */
namespace Galletro.Client.Logic
{
    /// <summary>
    /// 表现行为
    /// 
    /// 说明：战斗行为的封装，比如实现播放某个动画的功能
    /// </summary>
    public class GameBehavior : IGameBehavior
    {
        public UnityEngine.GameObject Go { get; set; }


        public virtual bool Initilize(IGameBehaviorArgs args)
        {
            return true;
        }


        public virtual void Step(int nTick)
        {
        }


        public virtual bool IsFinish() 
        {
            return true;
        }


        public virtual void Finish()
        {
        }
    }
}
