// Stand-in for Final IK (RootMotion.FinalIK): BipedIK holds the solver targets and weights; nothing is solved.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
	public class BipedIK : MonoBehaviour
	{
		public BipedIKSolvers solvers = new BipedIKSolvers();
	}

	[Serializable]
	public class BipedIKSolvers
	{
		public IKSolverLimb leftHand = new IKSolverLimb();
		public IKSolverLimb rightHand = new IKSolverLimb();
		public IKSolverLookAt lookAt = new IKSolverLookAt();
	}

	[Serializable]
	public class IKSolver
	{
		public float IKPositionWeight = 1f;
	}

	[Serializable]
	public class IKSolverLimb : IKSolver
	{
		public Transform target;
	}

	[Serializable]
	public class IKSolverLookAt : IKSolver
	{
		public Transform target;
	}
}
