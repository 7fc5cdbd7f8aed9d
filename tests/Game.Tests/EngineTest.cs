using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // The engine stand-in is static: every test starts from a fresh engine with its own PlayerPrefs folder.
    public abstract class EngineTest
    {
        protected EngineTest()
        {
            Engine.Reset();
        }
    }
}
