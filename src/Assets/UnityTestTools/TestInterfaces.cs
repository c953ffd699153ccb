/*
 * Defines the contracts that a test runner and its tests share. ITestResult is a read-only view of
 * one test's outcome. ITestComponent marks a scene object as a test or test group and reports its
 * timeout, expected exceptions, ignore state and platform exclusion. TestResultState lists the
 * possible outcomes. ITestRunnerCallback reports when a run starts, when each test starts and
 * finishes, and when the run ends or is interrupted.
 */
using System;
using System.Collections.Generic;

public interface ITestResult
{
	UnityTest.TestResultState ResultState { get; }
	string Message { get; }
	bool Executed { get; }
	string Name { get; }
	string FullName { get; }
	bool IsSuccess { get; }
	double Duration { get; }
	string StackTrace { get; }
}

namespace UnityTest
{
	public interface ITestComponent : IComparable<ITestComponent>
	{
		void EnableTest(bool enable);
		bool IsTestGroup();
		UnityEngine.GameObject gameObject { get; }
		string Name { get; }
		ITestComponent GetTestGroup();
		bool IsExceptionExpected(string exceptionType);
		bool ShouldSucceedOnException();
		double GetTimeout();
		bool IsIgnored();
		bool ShouldSucceedOnAssertions();
		bool IsExludedOnThisPlatform();
	}

	/// <summary>
	/// Each outcome has an explicit value from 0 to 7, so a state stored as an integer keeps its
	/// meaning even if members are reordered.
	/// </summary>
	public enum TestResultState
	{
		Inconclusive = 0,
		NotRunnable = 1,
		Skipped = 2,
		Ignored = 3,
		Success = 4,
		Failure = 5,
		Error = 6,
		Cancelled = 7,
	}
}

namespace UnityTest.IntegrationTestRunner
{
	/// <summary>
	/// RunStarted receives the tests to run, RunFinished receives their results, and
	/// TestRunInterrupted receives only the tests that were not run.
	/// </summary>
	public interface ITestRunnerCallback
	{
		void RunStarted(string platform, List<TestResult> testsToRun);
		void RunFinished(List<TestResult> testResults);
		void TestStarted(TestResult test);
		void TestFinished(TestResult test);
		void TestRunInterrupted(List<TestResult> testsNotRun);
	}
}
