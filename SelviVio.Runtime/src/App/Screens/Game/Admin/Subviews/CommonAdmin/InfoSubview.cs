/*
 * An admin panel that fills text fields with device and graphics capabilities read from Unity's
 * SystemInfo and Application. Every value goes through one helper that applies a fixed label
 * template. All sections refresh each time the subview is enabled. After that, only the
 * graphics-format list refreshes, whenever the usage dropdown changes, by listing every
 * GraphicsFormat the device supports for the chosen FormatUsage. The dropdown is filled once in
 * Awake, and its listener exists only while the subview is enabled.
 */
using System.Linq;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Subviews;
using TMPro;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using static System.String;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.CommonAdmin
{
    public class InfoSubview : BaseSubview
    {
        /// <summary>
        /// Each template has one placeholder. Bools render as True or False, and memory values are
        /// shown in megabytes as SystemInfo reports them.
        /// </summary>
        private const string FormatGraphicsFormats = "Graphics Formats: {0}";
        private const string FormatGraphicsMemory = "Graphics Memory: {0} MB";
        private const string FormatGraphicsMultiThreaded = "Graphics Multi Threaded: {0}";
        private const string FormatGraphicsShaderLevel = "Shader Level: {0}";
        private const string FormatIsMobile = "Is Mobile: {0}";
        private const string FormatRenderingThreadingMode = "Rendering Threading: {0}";
        private const string FormatSystemMemory = "System Memory: {0} MB";

        private const string FormatAsyncCompute = "Async Compute: {0}";
        private const string FormatAsyncGPUReadback = "Async GPU Readback: {0}";
        private const string FormatComputeShaders = "Compute Shaders: {0}";
        private const string FormatGeometryShaders = "Geometry Shaders: {0}";
        private const string FormatGpuRecorder = "GPU Recorder: {0}";
        private const string FormatMipStreaming = "Mip Streaming: {0}";
        private const string FormatMultisample = "Multisample Auto Resolve: {0}";
        private const string FormatRayTracing = "Ray Tracing: {0}";
        private const string FormatSetConstantBuffer = "Set ConstantBuffer: {0}";

        private const string FormatBuffersCompute = "Max Buffers Compute: {0}";
        private const string FormatBuffersDomain = "Max Buffers Domain: {0}";
        private const string FormatBuffersFragment = "Max Buffers Fragment: {0}";
        private const string FormatBuffersGeometry = "Max Buffers Geometry: {0}";
        private const string FormatBuffersHull = "Max Buffers Hull: {0}";
        private const string FormatBuffersVertex = "Max Buffers Vertex: {0}";
        private const string FormatComputeGroupSize = "Max Compute Group: {0}";
        private const string FormatTextureSize = "Max Texture Size: {0}";
        private const string FormatRandomWriteCount = "Max Random Write: {0}";
        private const string FormatRenderTargetCount = "Max Render Target: {0}";

        /// <summary>
        /// The dropdown is filled from FormatUsage in Awake. The selected index picks which usage
        /// the format list is checked against.
        /// </summary>
        [SerializeField]
        private TMP_Dropdown _dropdownFormatUsage;
        [SerializeField]
        private TMP_Text _textGraphicsFormats;
        [SerializeField]
        private TMP_Text _textGraphicsMemory;
        [SerializeField]
        private TMP_Text _textGraphicsMultiThreaded;
        [SerializeField]
        private TMP_Text _textGraphicsShaderLevel;
        [SerializeField]
        private TMP_Text _textIsMobile;
        [SerializeField]
        private TMP_Text _textRenderingThreadingMode;
        [SerializeField]
        private TMP_Text _textSystemMemory;

        [SerializeField]
        private TMP_Text _textAsyncCompute;
        [SerializeField]
        private TMP_Text _textAsyncGPUReadback;
        [SerializeField]
        private TMP_Text _textComputeShaders;
        [SerializeField]
        private TMP_Text _textGeometryShaders;
        [SerializeField]
        private TMP_Text _textGpuRecorder;
        [SerializeField]
        private TMP_Text _textMipStreaming;
        [SerializeField]
        private TMP_Text _textMultisample;
        [SerializeField]
        private TMP_Text _textRayTracing;
        [SerializeField]
        private TMP_Text _textSetConstantBuffer;

        [SerializeField]
        private TMP_Text _textBuffersCompute;
        [SerializeField]
        private TMP_Text _textBuffersDomain;
        [SerializeField]
        private TMP_Text _textBuffersFragment;
        [SerializeField]
        private TMP_Text _textBuffersGeometry;
        [SerializeField]
        private TMP_Text _textBuffersHull;
        [SerializeField]
        private TMP_Text _textBuffersVertex;
        [SerializeField]
        private TMP_Text _textComputeGroupSize;
        [SerializeField]
        private TMP_Text _textTextureSize;
        [SerializeField]
        private TMP_Text _textRandomWriteCount;
        [SerializeField]
        private TMP_Text _textRenderTargetCount;

        #region Private Methods
        /// <summary>
        /// Unity runs Awake before the first OnEnable, so UpdateGraphicsFormats there already reads
        /// a filled dropdown.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            DropdownsUtil.InitWith(_dropdownFormatUsage, FormatUsage.Sample);
        }
        /// <summary>
        /// The listener is added before the updates. All values are read fresh on each enable
        /// rather than cached.
        /// </summary>
        private void OnEnable()
        {
            AddHandlers();
            UpdateBasicInfo();
            UpdateGraphicsFormats();
            UpdateSupportsInfo();
            UpdateCountsInfo();
        }
        private void OnDisable()
        {
            RemoveHandlers();
        }

        // HANDLERS
        private void AddHandlers()
        {
            _dropdownFormatUsage.onValueChanged.AddListener(FormatUsageHandler);
        }
        private void RemoveHandlers()
        {
            _dropdownFormatUsage.onValueChanged.RemoveListener(FormatUsageHandler);
        }
        /// <summary>
        /// The new index is ignored because UpdateGraphicsFormats reads the dropdown value again
        /// itself.
        /// </summary>
        private void FormatUsageHandler(int a)
        {
            UpdateGraphicsFormats();
        }
        
        // UPDATE
        private void UpdateBasicInfo()
        {
            UpdateText(_textGraphicsMemory, FormatGraphicsMemory, SystemInfo.graphicsMemorySize);
            UpdateText(_textGraphicsMultiThreaded, FormatGraphicsMultiThreaded, SystemInfo.graphicsMultiThreaded);
            UpdateText(_textGraphicsShaderLevel, FormatGraphicsShaderLevel, SystemInfo.graphicsShaderLevel);
            UpdateText(_textIsMobile, FormatIsMobile, Application.isMobilePlatform);
            UpdateText(_textRenderingThreadingMode, FormatRenderingThreadingMode, SystemInfo.renderingThreadingMode);
            UpdateText(_textSystemMemory, FormatSystemMemory, SystemInfo.systemMemorySize);
        }
        private void UpdateGraphicsFormats()
        {
            // Filters every GraphicsFormat value lazily through IsSupportedForRender. Join then
            // writes their enum names separated by commas. If none is supported, the label ends
            // with an empty list after the colon.
            var formats = EnumUtil.GetValues<GraphicsFormat>().Where(IsSupportedForRender);
            var formatsText = Join(", ", formats);
            UpdateText(_textGraphicsFormats, FormatGraphicsFormats, formatsText);
        }
        private void UpdateSupportsInfo()
        {
            UpdateText(_textAsyncCompute, FormatAsyncCompute, SystemInfo.supportsAsyncCompute);
            UpdateText(_textAsyncGPUReadback, FormatAsyncGPUReadback, SystemInfo.supportsAsyncGPUReadback);
            UpdateText(_textComputeShaders, FormatComputeShaders, SystemInfo.supportsComputeShaders);
            UpdateText(_textGeometryShaders, FormatGeometryShaders, SystemInfo.supportsGeometryShaders);
            UpdateText(_textGpuRecorder, FormatGpuRecorder, SystemInfo.supportsGpuRecorder);
            UpdateText(_textMipStreaming, FormatMipStreaming, SystemInfo.supportsMipStreaming);
            UpdateText(_textMultisample, FormatMultisample, SystemInfo.supportsMultisampleAutoResolve);
            UpdateText(_textRayTracing, FormatRayTracing, SystemInfo.supportsRayTracing);
            UpdateText(_textSetConstantBuffer, FormatSetConstantBuffer, SystemInfo.supportsSetConstantBuffer);
        }
        private void UpdateCountsInfo()
        {
            // The buffer lines show the maximum compute buffer inputs for each shader stage. The
            // later lines show device maxima for work group size, texture size, random-write
            // targets and render targets.
            UpdateText(_textBuffersCompute, FormatBuffersCompute, SystemInfo.maxComputeBufferInputsCompute);
            UpdateText(_textBuffersDomain, FormatBuffersDomain, SystemInfo.maxComputeBufferInputsDomain);
            UpdateText(_textBuffersFragment, FormatBuffersFragment, SystemInfo.maxComputeBufferInputsFragment);
            UpdateText(_textBuffersGeometry, FormatBuffersGeometry, SystemInfo.maxComputeBufferInputsGeometry);
            UpdateText(_textBuffersHull, FormatBuffersHull, SystemInfo.maxComputeBufferInputsHull);
            UpdateText(_textBuffersVertex, FormatBuffersVertex, SystemInfo.maxComputeBufferInputsVertex);
            UpdateText(_textComputeGroupSize, FormatComputeGroupSize, SystemInfo.maxComputeWorkGroupSize);
            UpdateText(_textTextureSize, FormatTextureSize, SystemInfo.maxTextureSize);
            UpdateText(_textRandomWriteCount, FormatRandomWriteCount, SystemInfo.supportedRandomWriteTargetCount);
            UpdateText(_textRenderTargetCount, FormatRenderTargetCount, SystemInfo.supportedRenderTargetCount);
        }
        
        // OTHER
        private static void UpdateText(TMP_Text text, string format, params object[] args)
        {
            // String.Format fills {0} from args. A single string, such as the joined format list,
            // goes into params as one element.
            text.text = Format(format, args);
        }
        /// <summary>
        /// The dropdown index is used directly as a position in the FormatUsage values, so the
        /// options must stay in that same order. For example, index 0 maps to the first FormatUsage
        /// value. The usage is looked up again for every format checked.
        /// </summary>
        private bool IsSupportedForRender(GraphicsFormat format)
        {
            var formatUsages = EnumUtil.GetValues<FormatUsage>();
            var formatUsageIndex = _dropdownFormatUsage.value;
            var formatUsage = formatUsages[formatUsageIndex];

            return SystemInfo.IsFormatSupported(format, formatUsage);
        }
        #endregion
    }
}
