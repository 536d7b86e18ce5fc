using System.IO;
using Microsoft.Win32.TaskScheduler;

namespace SoftUpdateService.Helpers
{
    public static class TaskSchedulerHelper
    {
        /// <summary>
        /// 注册（或更新）运行exe的计划任务并立即运行
        /// </summary>
        public static void AddOrRunWinTask(string name, string exe, string args)
        {
            using (var taskService = new TaskService())
            {
                var definition = taskService.NewTask();
                definition.Actions.Add(new ExecAction(exe, args, Path.GetDirectoryName(exe)));
                var task = taskService.RootFolder.RegisterTaskDefinition(name, definition);
                task.Run();
            }
        }
    }
}
