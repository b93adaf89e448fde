/*
 * Declares a high-score store that takes new scores, reports the best one, and keeps listeners
 * that receive long values.
 */
using BrataRen.Framework.Core;
using System;

namespace BrataRen.Framework.Services.HiScore
{
    public interface IHighScore : IProvider, IService
    {
        void NewScore(long score);
        long GetHighScore();
        void AddListener(Action<long> listener);
        void RemoveListener(Action<long> listener);
    }
}
