namespace ObnoDor.DataModel
{
    /// 转换队列中的任务，taskID 即文件的 seq
    public class UserTask
    {
        public int taskID;
    }
}
