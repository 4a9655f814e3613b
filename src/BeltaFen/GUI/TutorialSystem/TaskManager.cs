using System;
using System.Collections.Generic;
using UnityEngine;
using BeltaFen.App;

namespace BeltaFen.GUI.TutorialSystem
{
    /// <summary>
    /// Walks the tutorial tasks in order. Update begins the next task once the current one is
    /// finished; a task is finished by a click on the panel (CLICK tasks, after Vlad has spoken)
    /// or by Finish from a game event. Finishing the last task marks the tutorial as done and
    /// goes on to the first level.
    /// </summary>
    public class TaskManager
    {
        public Action OnBegin;
        public Action OnEnd;

        public TutorialTaskStruct CurrentTask;

        private Queue<TutorialTaskStruct> Tasks = new Queue<TutorialTaskStruct>();

        public void Add(TutorialTaskStruct[] _tasks)
        {
            for (int i = 0; i < _tasks.Length; i++)
            {
                Tasks.Enqueue(_tasks[i]);
            }
        }

        public void Update()
        {
            if (CurrentTask != null && CurrentTask.TaskProgress != TaskProgress.DONE)
                return;

            if (Tasks.Count == 0)
                return;

            CurrentTask = Tasks.Dequeue();
            CurrentTask.TaskProgress = TaskProgress.SAYING;

            // The side is set first: Say picks its balloon by Vlad's side.
            if (CurrentTask.VladOnRight)
                Vlad.Snap2Right();
            else
                Vlad.Snap2Left();

            Vlad.Say(CurrentTask.Text);

            if (CurrentTask.Focus != null)
                Tutorial.Instance.ChangeHoleFocus(CurrentTask.Focus, CurrentTask.FocusMovesCamera);

            if (OnBegin != null)
                OnBegin();
        }

        public void ClickOnPanel()
        {
            if (CurrentTask == null)
                return;

            if (CurrentTask.TaskProgress == TaskProgress.WAITING && CurrentTask.NextTaskGesture == Gestures.CLICK)
                Finish();
        }

        public void Finish()
        {
            if (CurrentTask == null || CurrentTask.TaskProgress == TaskProgress.DONE)
                return;

            if (OnEnd != null)
                OnEnd();

            CurrentTask.TaskProgress = TaskProgress.DONE;

            if (Tasks.Count == 0)
            {
                // The main menu sends the player to the tutorial until this key exists.
                PlayerPrefs.SetInt("Tutorial", 1);

                Game.Instance.LoadScene(LevelDB.GetSceneNameByIndex(1));
            }
        }
    }
}
