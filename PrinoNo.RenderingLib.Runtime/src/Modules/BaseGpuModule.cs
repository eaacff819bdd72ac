/*
 * Ties structured GPU buffers to a MonoBehaviour module's lifecycle and to CPU-side data. The
 * module decides when buffers may exist: OnEnable and regained focus activate them, OnDisable and
 * lost focus release them, and GpuBuffersExist keeps either step from running twice. Each
 * Buffers<TStruct> keeps a List mirror of its data and records which index ranges changed. During
 * SyncToGpu it creates a GraphicsBuffer if there is none, binds it to registered materials and
 * uploads only the recorded ranges through a CommandBuffer. On removal, Default mode compacts the
 * List and FreeSpace mode leaves holes that later adds reuse.
 */
using System;
using System.Collections.Generic;
using PrinoNo.AssFramework.Runtime.Core.Modules;
using PrinoNo.CoreLib.Runtime;
using PrinoNo.CoreLib.Runtime.Data;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.RenderingLib.Runtime.Model.Utils;
using UnityEngine;
using UnityEngine.Rendering;

namespace PrinoNo.RenderingLib.Runtime.Modules
{
    /// <summary>
    /// Base for modules whose subclasses list their buffer sets in AllBuffers and report through
    /// NeedGpuBuffers whether those sets should be live; T is the concrete subclass itself.
    /// </summary>
    public abstract class BaseGpuModule<T> : BaseMonoModule<T>
        where T : BaseGpuModule<T>
    {
        /// <summary>
        /// Starts true so the first OnEnable can activate buffers before any focus event arrives;
        /// only HandleApplicationFocus changes it.
        /// </summary>
        private bool _hasFocus = true;

        protected bool GpuBuffersExist { get; private set; }
        protected abstract IList<IBuffers> AllBuffers { get; }
        protected abstract bool NeedGpuBuffers { get; }

        protected virtual void Awake() { }
        protected virtual void Start() { }

        protected virtual void OnEnable()
        {
            ActivateGpuBuffersIfNeed();
        }

        protected virtual void OnDisable()
        {
            ReleaseGpuBuffersIfExist();
        }

        /// <summary>
        /// Focus handling runs only in player builds and only while the component is enabled, so in
        /// the editor buffers survive focus changes.
        /// </summary>
        protected virtual void OnApplicationFocus(bool hasFocus)
        {
            if (enabled && !Application.isEditor)
            {
                HandleApplicationFocus(hasFocus);
            }
        }

        protected virtual void ActivateGpuBuffers()
        {
            for (int i = 0; i < AllBuffers.Count; i++)
            {
                AllBuffers[i].ActivateGpuBuffer();
            }
        }

        protected virtual void ReleaseGpuBuffers()
        {
            for (int i = 0; i < AllBuffers.Count; i++)
            {
                AllBuffers[i].ReleaseGpuBuffer();
            }
        }

        /// <summary>
        /// Fans the material out to every buffer set; a set binds it at once if its GraphicsBuffer
        /// exists, otherwise when that buffer is created.
        /// </summary>
        protected void AddMaterial(Material material)
        {
            for (int i = 0; i < AllBuffers.Count; i++)
            {
                AllBuffers[i].AddMaterial(material);
            }
        }
        protected void RemoveMaterial(Material material)
        {
            for (int i = 0; i < AllBuffers.Count; i++)
            {
                AllBuffers[i].RemoveMaterial(material);
            }
        }

        /// <summary>
        /// Only records upload commands into cmd, and the data reaches the GPU when the command
        /// buffer is executed; a set may also create or recreate its GraphicsBuffer here.
        /// </summary>
        protected void SyncToGpu(CommandBuffer cmd)
        {
            for (int i = 0; i < AllBuffers.Count; i++)
            {
                AllBuffers[i].SyncToGpu(cmd);
            }
        }

        /// <summary>
        /// Call after NeedGpuBuffers may have changed: buffers that are no longer needed are
        /// released, then activated if needed and absent; if they exist and are still needed,
        /// neither step acts.
        /// </summary>
        protected void EnsureGpuBuffers()
        {
            ReleaseGpuBuffersIfNeed();
            ActivateGpuBuffersIfNeed();
        }

        private void HandleApplicationFocus(bool hasFocus)
        {
            // Outside play mode, focus counts as kept.
            _hasFocus = hasFocus || !Application.isPlaying;

            if (_hasFocus)
            {
                // Reactivation is deferred to the next frame, and the checks in
                // ActivateGpuBuffersIfNeed run again at that point.
                CoroutinesUtil.CallNextFrame(this, ActivateGpuBuffersIfNeed);
            }
            else
            {
                ReleaseGpuBuffersIfExist();
            }
        }

        private void ReleaseGpuBuffersIfExist()
        {
            if (GpuBuffersExist)
            {
                ReleaseGpuBuffers();
                GpuBuffersExist = false;
            }
        }
        
        private void ReleaseGpuBuffersIfNeed()
        {
            if (!NeedGpuBuffers)
            {
                ReleaseGpuBuffersIfExist();
            }
        }

        private void ActivateGpuBuffersIfNeed()
        {
            // All three must hold, so a lost-focus state also blocks activation from OnEnable.
            if (!GpuBuffersExist && _hasFocus && NeedGpuBuffers)
            {
                ActivateGpuBuffers();
                GpuBuffersExist = true;
            }
        }

        /// <summary>
        /// Default shifts later items down on removal; FreeSpace leaves the slots in place and
        /// reuses them for later adds.
        /// </summary>
        protected enum BuffersMode
        {
            Default,
            FreeSpace
        }
        
        /// <summary>
        /// Buffers&lt;TStruct&gt; implements this explicitly, so the module drives lifecycle,
        /// materials and syncing through it while owners use the public data methods.
        /// </summary>
        protected interface IBuffers
        {
            void ActivateGpuBuffer();
            void ReleaseGpuBuffer();
            
            void AddMaterial(Material material);
            void RemoveMaterial(Material material);

            void SyncToGpu(CommandBuffer cmd);
        }
        /// <summary>
        /// List indices match GPU element indices one to one. Add, Change and Remove only edit the
        /// List and queue dirty ranges; nothing reaches the GPU until SyncToGpu.
        /// </summary>
        protected class Buffers<TStruct> : IBuffers
            where TStruct : struct
        {
            private readonly List<RangeInt> _freeRanges = new();
            private readonly List<Material> _materials = new();
            private readonly List<RangeInt> _rangesToSync = new();
            /// <summary>
            /// Every handed-out reference, kept so Default-mode compaction can shift their Start
            /// values.
            /// </summary>
            private readonly List<RangeReference> _references = new();
            private readonly int _propId;
            private readonly List<TStruct> _managedBuffer;
            private readonly BuffersMode _mode;
            private readonly int _stride;
            
            /// <summary>
            /// Starts true, so the first SyncToGpu can create the buffer before the module
            /// activates it; while false, SyncToGpu does nothing and changes keep queuing.
            /// </summary>
            private bool _isActive = true;
            private GraphicsBuffer _gpuBuffer;
            /// <summary>
            /// List capacity when the GPU buffer was created, which is also that buffer's element
            /// count.
            /// </summary>
            private int _lastCapacity;

            /// <summary>
            /// capacity sets the initial List capacity and therefore the element count of the first
            /// GraphicsBuffer; stride is the byte size of one element.
            /// </summary>
            public Buffers(int propId, int stride, BuffersMode mode, int capacity = 1024)
            {
                _propId = propId;
                _stride = stride;
                _mode = mode;
                _managedBuffer = new List<TStruct>(capacity);
            }

            /// <summary>
            /// Only re-enables syncing; the GraphicsBuffer is created on a later SyncToGpu.
            /// </summary>
            void IBuffers.ActivateGpuBuffer()
            {
                _isActive = true;
            }
            
            void IBuffers.ReleaseGpuBuffer()
            {
                _isActive = false;
                ReleaseGpuBuffer();
            }
            
            void  IBuffers.AddMaterial(Material material)
            {
                _materials.Add(material);
                
                if (_gpuBuffer != null)
                {
                    SetBufferFor(material);
                }
            }
            void  IBuffers.RemoveMaterial(Material material)
            {
                _materials.Remove(material);
            }

            /// <summary>
            /// Order matters: an outgrown buffer is released before the check for a missing one,
            /// and creation queues a full upload before the ranged upload runs.
            /// </summary>
            void IBuffers.SyncToGpu(CommandBuffer cmd)
            {
                if (_isActive)
                {
                    ReleaseGpuBufferIfNeed();

                    CreateGpuBufferIfNeed();
                    SyncMaterialsIfEditMode();

                    SyncToGpuByRanges(cmd);
                }
            }
            
            public int Num => _managedBuffer.Count;

            /// <summary>
            /// Example: in FreeSpace mode with a hole (4, 2), the item goes to slot 4 and the hole
            /// becomes (5, 1); with no fitting hole it is appended at index Num.
            /// </summary>
            public RangeReference Add(TStruct item)
            {
                var start = _managedBuffer.Count;
                
                if (TryFindFreeRange(1, ref start))
                {
                    _managedBuffer[start] = item;
                }
                else
                {
                    _managedBuffer.Add(item);
                }
     
                AddToSync(start);
                return AddReference(start);
            }

            /// <summary>
            /// The whole collection lands in one contiguous block, either the first fitting hole or
            /// the List's end, covered by one returned reference.
            /// </summary>
            public RangeReference AddRange(IList<TStruct> collection)
            {
                var start = _managedBuffer.Count;
                var count = collection.Count;
                
                if (TryFindFreeRange(count, ref start))
                {
                    for (var i = 0; i < count; i++)
                    {
                        _managedBuffer[start + i] = collection[i];
                    }
                }
                else
                {
                    _managedBuffer.AddRange(collection);
                }
                
                AddToSync(start, count);
                return AddReference(start, count);
            }

            /// <summary>
            /// Change and Get use only Start, so for a multi-item reference they touch its first
            /// element.
            /// </summary>
            public void Change(RangeReference reference, TStruct item)
            {
                _managedBuffer[reference.Start] = item;
                AddToSync(reference.Start);
            }
            
            public TStruct Get(RangeReference reference)
            {
                return _managedBuffer[reference.Start];
            }
            
            public int GetNum(int group = 0) => Num;

            /// <summary>
            /// In FreeSpace mode the slots keep their old data and Num is unchanged; in Default
            /// mode the List shrinks and later references move down.
            /// </summary>
            public void Remove(RangeReference reference)
            {
                if (_mode == BuffersMode.FreeSpace)
                {
                    _freeRanges.Add(new RangeInt(reference.Start, reference.Count));
                }
                else
                {
                    RemoveDefault(reference);
                }
                
                _references.Remove(reference);
            }

            private RangeReference AddReference(int start, int count = 1)
            {
                var reference = new RangeReference() { Start = start, Count = count };
                _references.Add(reference);
                return reference;
            }

            private void AddToSync(int start, int count = 1)
            {
                _rangesToSync.Add(new RangeInt(start, count));
            }
            
            /// <summary>
            /// A new buffer holds no data, so pending ranges are replaced by one covering all Num
            /// items and the buffer is bound to every registered material; nothing is created while
            /// the List is empty.
            /// </summary>
            private void CreateGpuBufferIfNeed()
            {
                if (_gpuBuffer == null && Num > 0)
                {
                    _lastCapacity = _managedBuffer.Capacity;
                    _gpuBuffer = new GraphicsBuffer(GraphicsBuffer.Target.Structured, _lastCapacity, _stride);

                    _rangesToSync.Clear();
                    AddToSync(0, Num);
                    
                    SetBufferForMaterials();
                }
            }

            private void ReleaseGpuBuffer()
            {
                GraphicsBufferUtil.Release(ref _gpuBuffer);
            }

            /// <summary>
            /// The GPU buffer was sized to the List capacity at creation; after the List
            /// reallocates larger (List&lt;T&gt; doubles, e.g. 1024 to 2048 on the 1025th item),
            /// the old buffer is released here.
            /// </summary>
            private void ReleaseGpuBufferIfNeed()
            {
                if (_managedBuffer.Capacity > _lastCapacity && _gpuBuffer != null)
                {
                    ReleaseGpuBuffer();
                }
            }

            /// <summary>
            /// Example: with Count 10, removing Start 2, Count 3 gives start 5 and shiftCount 5.
            /// Items 5..9 move to 2..6, references starting after 2 lose 3, range (2, 5) is queued
            /// and RemoveRange(7, 3) leaves Count 7. If the block is at the end, only the trim
            /// happens.
            /// </summary>
            private void RemoveDefault(RangeReference reference)
            {
                var start = reference.Start + reference.Count;
                var shiftCount = _managedBuffer.Count - start;

                if (shiftCount > 0)
                {
                    for (var i = 0; i < shiftCount; i++)
                    {
                        _managedBuffer[reference.Start + i] = _managedBuffer[start + i];
                    }

                    foreach (var refTemp in _references)
                    {
                        if (refTemp.Start > reference.Start)
                        {
                            refTemp.Start -= reference.Count;
                        }
                    }

                    AddToSync(reference.Start, shiftCount);
                }
                
                _managedBuffer.RemoveRange(_managedBuffer.Count - reference.Count, reference.Count);
            }

            private void SetBufferFor(Material material)
            {
                material.SetBuffer(_propId, _gpuBuffer);
            }

            private void SetBufferForMaterials()
            {
                foreach (var mat in _materials)
                {
                    SetBufferFor(mat);
                }
            }

            private void SyncMaterialsIfEditMode()
            {
            }

            private void SyncToGpuByRanges(CommandBuffer cmd)
            {
                // Ranges wait while there is no GPU buffer. A range reaching past the current
                // Count, as a Default-mode removal can leave, is skipped.
                if (_rangesToSync.Count > 0 && _gpuBuffer != null)
                {
                    foreach (var range in _rangesToSync)
                    {
                        var start = range.start;
                        var managedStart = start;  // Для _managedBuffer начинаем с range.start
                        var count = range.length;

                        if (start + count <= _managedBuffer.Count)
                        {
                            cmd.SetBufferData(_gpuBuffer, _managedBuffer, managedStart, start, count);
                        }
                    }

                    _rangesToSync.Clear();
                }
            }

            /// <summary>
            /// Searches holes from the newest back and takes the first one long enough, splitting
            /// it from the front. Example: hole (10, 5) with count 2 gives start 10 and leaves (12,
            /// 3); a later count of 3 takes 12 and drops the emptied hole. Returns false, start
            /// untouched, in Default mode or when nothing fits.
            /// </summary>
            private bool TryFindFreeRange(int count, ref int start)
            {
                if (_mode == BuffersMode.FreeSpace && _freeRanges.Count > 0)
                {
                    for (var i = _freeRanges.Count - 1; i >= 0; i--)
                    {
                        var range = _freeRanges[i];
                        if (range.length >= count)
                        {
                            start = range.start;

                            range.start += count;
                            range.length -= count;
                            
                            if (range.length <= 0)
                            {
                                _freeRanges.RemoveAt(i);
                            }
                            else
                            {
                                _freeRanges[i] = range;
                            }

                            return true;
                        }
                    }
                }

                return false;
            }
        }
    }
}
