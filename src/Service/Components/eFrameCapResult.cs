/*
 * CAPTURE_FAILED is 0, so a default value reads as failure.
 */
namespace TELVAREN.BravaFen.Runner.Service.Components
{
    public enum eFrameCapResult { CAPTURE_FAILED, CAPTURE_OK };
}
