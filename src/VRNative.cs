/*
 * Render-thread event codes and eye indices; Center is -1, outside the Left/Right/Count range.
 */
using UnityEngine;

public enum RenderEventType
{
  InitRenderThread = 0,
  Pause = 1,
  Resume = 2,
  LeftEyeEndFrame = 3,
  RightEyeEndFrame = 4,
  TimeWarp = 5,
  PlatformUI = 6,
  PlatformUIConfirmQuit = 7,
  ResetVrModeParms = 8,
  PlatformUITutorial = 9,
  ShutdownRenderThread = 10,
  BeginFrame = 11,
};

public enum OVREye
{
  Center = -1, // for convenience in OVRDisplay -- otherwise not used
  Left = 0,
  Right = 1,
  Count = 2,
};
