/*
 * Caches one RelayCommand per name, so every lookup under that name returns the same command
 * object until Clear empties the cache.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using TalbeRel;

namespace JalsaLia.UI.Core.Util
{
    /// <summary>
    /// RelayCommandのオブジェクトのコレクション集です
    /// </summary>
    public class RelayCommandSet
    {
        /// <summary>
        /// The keys are names after StringUtility.Cannonicate, not the raw names passed in.
        /// </summary>
        private Dictionary<string, ICommand> _cmds = new Dictionary<string, ICommand>();

        /// <summary>
        /// 指定したコマンドを取得
        /// </summary>
        /// <param name="cmdName"></param>
        /// <param name="execute"></param>
        /// <param name="canExecute"></param>
        /// <returns></returns>
        public ICommand GetCommand(string cmdName, Action<Object> execute, Predicate<Object> canExecute)
        {

            string name = StringUtility.Cannonicate(cmdName);

            ICommand command = null;
            // A cached command wins and the delegates given on later calls are ignored:
            // GetCommand("Save", a) followed by GetCommand("Save", b) runs a.
            if (_cmds.ContainsKey(name))
            {
                command = _cmds[name];
            }
            else
            {
                if (canExecute == null)
                {
                    // A null execute makes the RelayCommand constructor throw
                    // ArgumentNullException before anything is cached.
                    command = new RelayCommand(execute);
                }
                else
                {
                    command = new RelayCommand(execute, canExecute);
                }

                _cmds.Add(name, command);

            }

            return command;
        }

        /// <summary>
        /// 指定したコマンドを取得
        /// </summary>
        /// <param name="cmdName"></param>
        /// <param name="execute"></param>
        /// <returns></returns>
        public ICommand GetCommand(string cmdName, Action<Object> execute)
        {
            return GetCommand(cmdName, execute, null);
        }

        public void Clear()
        {
            // Commands handed out earlier keep working; only the next lookup for each name builds
            // a new one.
            _cmds.Clear();
        }


    }
}
