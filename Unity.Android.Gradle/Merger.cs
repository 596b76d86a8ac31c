/*
 * Merges a modified element tree into a base tree in place, walking blocks recursively.
 * MergeElements handles one block. MergeChildren and MergeCustomElements pair the children of two
 * blocks by element ID. MergeProperty, helped by MergeAddedRemoved, handles leaf properties. Each
 * step clones the incoming MergeState, writes log or conflict entries into the copy, and folds the
 * copy back with MergeLogs; when modsResolveConflicts is false, a change to an element the state
 * reports as already changed becomes a conflict instead of a log entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Unity.Android.Gradle
{
    /// <summary>
    /// A class for merging Gradle elements which represent a part of Gradle file.
    /// </summary>
    internal static class Merger
    {
        /// <summary>
        /// A method for merging two <see cref="BaseBlock"/> elements and all its child elements. When mergin the same <see cref="BaseProperty"/>, <paramref name="mods"/> changes override <paramref name="baseBlock"/>.
        /// <see cref="Element"/> and <see cref="Property"/> are supported. Result is saved to both <paramref name="baseBlock"/> and returned.
        /// If any conflicts are detected the merged blocks will not include such conflict in their final result. Information about conflicted elements is stored in <paramref name="mergeState"/>.
        /// </summary>
        /// <param name="baseBlock">A base <see cref="BaseBlock"/> element on which to merge the <paramref name="mods"/> element. Defines the the format of the result.</param>
        /// <param name="mods">A <see cref="BaseBlock"/> element that is merged to <paramref name="baseBlock"/>. Its values override <paramref name="baseBlock"/>.</param>
        /// <param name="mergeState">Defines the merge state which includes changes and conflicts of all merges used for <see cref="GradleProject"/> merge.</param>
        /// <param name="modsResolveConflicts">Used to define merge behaviortowards conflict resolve. If set to true remove/override mergers all changes done to elements.If set to false all element changes will cause merge conflicts.</param>
        /// <returns>A merged <see cref="BaseBlock"/> element.</returns>
        /// /// <exception cref="ArgumentException"></exception>
        internal static T MergeElements<T>(T baseBlock, T mods, MergeState mergeState, bool modsResolveConflicts) where T : BaseBlock
        {
            // Entries for this block are gathered in a copy of the state and folded back into
            // mergeState just before each return.
            var mergeLog = mergeState.Clone();
            // Both blocks must come from the same element. A clone keeps its source ID, which is
            // how a modified copy is paired with its base.
            if (baseBlock.GetID() != mods.GetID())
                throw new ArgumentException($"Unable to merge two {baseBlock.GetName()} blocks with different base");
            if (baseBlock.GetName() != mods.GetName())
                throw new ArgumentException($"Unable to merge two blocks with different names." +
                                            $"Trying to merge blocks with names {baseBlock.GetName()} and {mods.GetName()}");

            // When both sides are empty there is nothing to merge, and this returns before
            // EnterElement, so the path stack in mergeState is untouched.
            if (baseBlock.IsEmpty() && mods.IsEmpty()) // block is default
            {
                if (baseBlock.GetVersion() != mods.GetVersion()) // just for log purposes
                    mergeLog.AddLog(new ElementMergeInfo(mergeState.GetPath(), MergeStateInfoEvent.Removing, baseBlock, mods));
                mergeState.MergeLogs(mergeLog);
                return baseBlock;
            }

            // From here on, mergeState reports paths and change checks for this block, and every
            // return below must first call ExitElement to keep the path stack balanced.
            mergeState.EnterElement(baseBlock);

            // Dependency IDs from mods are added to baseBlock, not swapped in, so an ID only
            // baseBlock has stays. Each ID is looked up among the parent's elements, and
            // ArgumentException is thrown when it is not found there.
            if (CheckDependenciesChanged(baseBlock, mods))
            {
                // A dependency change conflicts only when this element was already changed and
                // mods may not override.
                if (!modsResolveConflicts && mergeState.ElementWasChanged())
                {
                    mergeLog.AddConflict(new ElementMergeInfo(mergeState.GetPath(), MergeStateInfoEvent.Modifying, baseBlock, mods));
                }
                else
                {
                    mergeLog.AddLog(new ElementMergeInfo(mergeState.GetPath(), MergeStateInfoEvent.Modifying, baseBlock, mods));
                }
                baseBlock.AddElementDependencies(mods.GetElementDependenciesIDs());
            }

            // Taken when either side carries a raw string while the other is not empty, since &&
            // binds tighter than ||. Example: baseBlock holds raw text and mods holds only child
            // elements, so the second half is true, the raw values then differ and the block is
            // rewritten.
            if (!baseBlock.IsEmpty() && mods.RawValue != null || !mods.IsEmpty() && baseBlock.RawValue != null)
            {
                // Equal raw strings mean no change, so the block exits early after an optional
                // version log.
                if (baseBlock.RawValue == mods.RawValue)
                {
                    if (baseBlock.GetVersion() != mods.GetVersion()) // just for log purposes
                        mergeLog.AddLog(new ElementMergeInfo(mergeState.GetPath(), MergeStateInfoEvent.Rewriting, baseBlock, mods));
                    mergeState.ExitElement();
                    mergeState.MergeLogs(mergeLog);
                    return baseBlock;
                }

                // This conflict check also looks at parents, unlike the dependency check above.
                if (!modsResolveConflicts && mergeState.ElementOrParentWasChanged())
                {
                    mergeLog.AddConflict(new ElementMergeInfo(mergeState.GetPath(), MergeStateInfoEvent.Rewriting, baseBlock, mods));
                }
                else
                {
                    mergeLog.AddLog(new ElementMergeInfo(mergeState.GetPath(), MergeStateInfoEvent.Rewriting, baseBlock, mods));
                    mergeLog.ResolveConflict(baseBlock.GetID());
                }
                // Reached after either the conflict or the log entry, so the content of mods is
                // copied into baseBlock in both cases.
                GradleUtils.CopyBlock(mods, baseBlock);
            }

            else if (mods.RawValue != null && baseBlock.IsEmpty())
            {
                // baseBlock is empty and mods has a raw string, so the whole block is taken from
                // mods as an addition.
                if (!modsResolveConflicts && mergeState.ElementOrParentWasChanged())
                    mergeLog.AddConflict(new ElementMergeInfo(mergeState.GetPath(), MergeStateInfoEvent.Adding, baseBlock, mods));
                else
                    mergeLog.AddLog(new ElementMergeInfo(mergeState.GetPath(), MergeStateInfoEvent.Adding, baseBlock, mods));

                GradleUtils.CopyBlock(mods, baseBlock);
            }

            else if (!mods.IsEmpty())
            {
                // Neither side has a raw string here, so the block is merged child by child into a
                // separate copy of the state.
                var tempLog = mergeState.Clone();

                // merge mods to elements
                MergeChildren(baseBlock, mods, tempLog, modsResolveConflicts);
                mergeLog.MergeLogs(tempLog);
            }
            else if (mods.IsEmpty())
            {
                // mods is empty while baseBlock is not, since the case where both are empty
                // returned earlier, so this removes the whole block.
                if (!modsResolveConflicts && mergeState.ElementOrParentWasChanged())
                    mergeLog.AddConflict(new ElementMergeInfo(mergeState.GetPath(), MergeStateInfoEvent.Removing, baseBlock, mods));
                else
                {
                    mergeLog.AddLog(new ElementMergeInfo(mergeState.GetPath(), MergeStateInfoEvent.Removing, baseBlock, mods));
                    mergeLog.ResolveConflict(baseBlock.GetID());
                }
                // The removal runs after both branches above, conflict or not.
                baseBlock.Remove();
            }
            else if (baseBlock.GetVersion() != mods.GetVersion())
            {
                mergeLog.AddLog(new ElementMergeInfo(mergeState.GetPath(), MergeStateInfoEvent.Modifying, baseBlock, mods));
            }

            // Pairs with EnterElement above; the collected entries are folded back into mergeState
            // last.
            mergeState.ExitElement();
            mergeState.MergeLogs(mergeLog);
            return baseBlock;
        }

        /// <summary>
        /// Merges dynamic children first, then every default child of baseBlock. Each default child
        /// is paired with the element of the same ID in mods.DefaultElements, and First throws
        /// InvalidOperationException when none exists, so both blocks must carry the same default
        /// elements, as a clone does. Each child gets its own state copy, folded into childrenLog
        /// and then into mergeState.
        /// </summary>
        private static void MergeChildren(BaseBlock baseBlock, BaseBlock mods, MergeState mergeState, bool modsResolveConflicts)
        {
            var childrenLog = mergeState.Clone();
            MergeCustomElements(baseBlock, mods, childrenLog, modsResolveConflicts);

            foreach (var defaultElement in baseBlock.DefaultElements)
            {
                var tempLog = mergeState.Clone();
                if (defaultElement is BaseProperty baseProperty)
                {
                    var mod = mods.DefaultElements.First(modsEl => modsEl.GetID() == defaultElement.GetID()) as BaseProperty;
                    MergeProperty(baseProperty, mod, tempLog, modsResolveConflicts);
                }
                else if (defaultElement is BaseBlock baseBlockEl)
                {
                    var mod = mods.DefaultElements.First(modsEl => modsEl.GetID() == defaultElement.GetID()) as BaseBlock;
                    MergeElements(baseBlockEl, mod, tempLog, modsResolveConflicts);

                }
                childrenLog.MergeLogs(tempLog);
            }
            mergeState.MergeLogs(childrenLog);
        }

        /// <summary>
        /// Merges one property pair. Added, removed or doubly empty pairs are finished by
        /// MergeAddedRemoved. Otherwise, equal raw strings leave only a possible dependency change,
        /// and differing strings copy the value of mod. Example: base 'true' and mod 'false' give a
        /// Modifying entry, or a conflict when overriding is off and baseProperty is reported as
        /// changed, and then the value of mod is copied.
        /// </summary>
        private static void MergeProperty(BaseProperty baseProperty, BaseProperty mod, MergeState mergeState, bool modsResolveConflicts)
        {
            var mergeLog = mergeState.Clone();
            if (MergeAddedRemoved<BaseProperty>(out var mergedElement, baseProperty, mod, mergeLog, modsResolveConflicts))
            {
                // Trace: base empty and mod set give a clone of mod, so base is reset and takes
                // the clone's value. Base set and mod empty give an empty clone, so base stays
                // removed. Both empty give null and base stays empty.
                baseProperty.Remove();
                if (mergedElement != null && !mergedElement.IsEmpty())
                    GradleUtils.CopyPropertyValue(mergedElement, baseProperty);
                mergeState.MergeLogs(mergeLog);
                return;
            }

            if (baseProperty.GetID() != mod.GetID())
                throw new ArgumentException($"Unable to merge two {baseProperty.GetName()} properties with different base");

            if (baseProperty.GetName() != mod.GetName())
                throw new ArgumentException($"Unable to merge two properties with different names." +
                                            $"Trying to merge properties with names {baseProperty.GetName()} and {mod.GetName()}");

            // nothing has changed, raw value is the same
            if (baseProperty.GetRaw().Equals(mod.GetRaw()))
            {
                // Same value but a different dependency set: dependencies from mod are added to
                // baseProperty, and this is a conflict only when mod is reported as already
                // changed while overriding is off.
                if (CheckDependenciesChanged(baseProperty, mod))
                {
                    if (!modsResolveConflicts && mergeState.ElementWasChanged(mod))
                    {
                        mergeLog.AddConflict(new PropertyMergeInfo(mergeState.GetPath(mod), MergeStateInfoEvent.Modifying, baseProperty, mod));
                    }
                    else
                    {
                        mergeLog.AddLog(new PropertyMergeInfo(mergeState.GetPath(mod), MergeStateInfoEvent.Modifying, baseProperty, mod));
                    }
                    baseProperty.AddElementDependencies(mod.GetElementDependenciesIDs());
                }
                else if (baseProperty.GetVersion() != mod.GetVersion()) // just for log purposes
                    mergeLog.AddLog(new PropertyMergeInfo(mergeState.GetPath(mod), MergeStateInfoEvent.Modifying, baseProperty, mod));

                mergeState.MergeLogs(mergeLog);
            }
            else
            {
                // This check uses baseProperty, while the equal-value branch above checks mod.
                if (!modsResolveConflicts && mergeState.ElementWasChanged(baseProperty))
                    mergeLog.AddConflict(new PropertyMergeInfo(mergeState.GetPath(baseProperty), MergeStateInfoEvent.Modifying, baseProperty, mod));
                else
                    mergeLog.AddLog(new PropertyMergeInfo(mergeState.GetPath(baseProperty), MergeStateInfoEvent.Modifying, baseProperty, mod));

                // The value is copied whether a conflict or a log entry was recorded.
                GradleUtils.CopyPropertyValue(mod, baseProperty);
                mergeState.MergeLogs(mergeLog);
            }
        }

        /// <summary>
        /// Method of section of merge logic, which handled scenarios where element is added or removed.
        /// </summary>
        /// <param name="mergedElement">Element that is the result of merge.</param>
        /// <param name="baseElement">Base element on which to merge the <paramref name="mods"/> element. The result is written to it.</param>
        /// <param name="mods">Element to merge on to <paramref name="baseElement"/>.</param>
        /// <param name="mergeState">Defines the merge state which includes changes and conflicts of all merges used for <see cref="GradleProject"/> merge.</param>
        /// <param name="modsResolveConflicts">Used to define merge behaviortowards conflict resolve. If set to true remove/override mergers all changes done to elements.If set to false all element changes will cause merge conflicts.</param>
        /// <returns>True if Add or/and Remove was handled and merge should end here.</returns>
        /// <exception cref="ArgumentException"></exception>
        private static bool MergeAddedRemoved<T>(out T mergedElement, T baseElement, T mods, MergeState mergeState, bool modsResolveConflicts)
            where T : BaseElement
        {
            // Entries for the removal case go to this copy, while the adding case writes straight
            // into mergeState.
            var mergeLog = mergeState.Clone();
            mergedElement = null;

            // both values are null
            if (baseElement.IsEmpty() && mods.IsEmpty())
            {
                // When both sides are empty there is nothing to merge, and mergedElement stays
                // null.
                return true;
            }

            // post merge state is "added"
            else if (baseElement.IsEmpty())
            {
                if (!modsResolveConflicts && mergeState.ElementOrParentWasChanged(baseElement))
                    mergeState.AddConflict(new ElementMergeInfo(mergeState.GetPath(baseElement), MergeStateInfoEvent.Adding, baseElement, mods));
                else
                    mergeState.AddLog(new ElementMergeInfo(mergeState.GetPath(mods), MergeStateInfoEvent.Adding, baseElement, mods));

                // A clone is handed back, so the caller copies from it instead of sharing the
                // element of mods.
                mergedElement = (T)mods.Clone();
                return true;
            }

            // post merge state is "removed"
            else if (mods.IsEmpty())
            {
                if (!modsResolveConflicts && mergeState.ElementOrParentWasChanged(baseElement))
                    mergeLog.AddConflict(new ElementMergeInfo(mergeState.GetPath(baseElement), MergeStateInfoEvent.Removing, baseElement, mods));
                else
                {
                    mergeLog.AddLog(new ElementMergeInfo(mergeState.GetPath(baseElement), MergeStateInfoEvent.Removing, baseElement, mods));
                    mergeLog.ResolveConflict(baseElement.GetID());
                }
                // baseElement is reset here and the returned clone is empty, so MergeProperty
                // copies nothing back.
                baseElement.Remove();
                mergedElement = (T)baseElement.Clone();

                mergeState.MergeLogs(mergeLog);
                return true;
            }
            else
            {
                mergeState.MergeLogs(mergeLog);
                // Both sides hold values, so the caller goes on with value and dependency merging.
                return false;
            }
        }

        /// <summary>
        /// Pairs the dynamic children of both blocks by ID into three lists: only in baseElement
        /// (removed), only in mods (added) and in both (merged). The lists are built with ToList
        /// before any change, so later removals and additions do not disturb the queries. Example:
        /// base children 4 and 6 with mods children 6 and 9 remove 4, add a clone of 9 and merge 6.
        /// </summary>
        private static void MergeCustomElements(BaseBlock baseElement, BaseBlock mods, MergeState mergeState, bool modsResolveConflicts)
        {
            var childrenLog = mergeState.Clone();
            var elementsToRemove = baseElement.Elements
                .Where(el => mods.Elements.All(modsEl => el.GetID() != modsEl.GetID()))
                .ToList();

            var elementsToAdd = mods.Elements
                .Where(modsEl => baseElement.Elements.All(el => modsEl.GetID() != el.GetID()))
                .ToList();

            var elementsToMerge = baseElement.Elements
                .Where(el => mods.Elements.Any(modsEl => el.GetID() == modsEl.GetID()))
                .ToList();

            foreach (var el in elementsToRemove)
            {
                if (!modsResolveConflicts && mergeState.ElementOrParentWasChanged(el))
                    childrenLog.AddConflict(new ElementMergeInfo(mergeState.GetPath(el), MergeStateInfoEvent.Removing, el, null));
                else
                {
                    childrenLog.AddLog(new ElementMergeInfo(mergeState.GetPath(el), MergeStateInfoEvent.Removing, el, null));
                    childrenLog.ResolveConflict(el.GetID());
                }
                // The element is removed whether a conflict or a log entry was recorded.
                baseElement.RemoveElement(el.GetID());
            }

            // Additions never produce conflicts. A clone with the same ID is added, so the mods
            // tree keeps its own element.
            foreach (var el in elementsToAdd)
            {
                childrenLog.AddLog(new ElementMergeInfo(mergeState.GetPath(el), MergeStateInfoEvent.Adding, el, null));
                baseElement.AddElement(el.Clone());
            }

            foreach (var element in elementsToMerge)
            {
                var tempLog = mergeState.Clone();

                // Blocks recurse through MergeElements and properties through MergeProperty;
                // children of any other type are left as they are.
                if (element is BaseProperty baseProperty)
                {
                    var mod = mods.Elements.First(modsEl => modsEl.GetID() == element.GetID()) as BaseProperty;
                    MergeProperty(baseProperty, mod, tempLog, modsResolveConflicts);
                }
                else if (element is BaseBlock baseBlock)
                {
                    var mod = mods.Elements.First(modsEl => modsEl.GetID() == element.GetID()) as BaseBlock;
                    MergeElements(baseBlock, mod, tempLog, modsResolveConflicts);
                }

                childrenLog.MergeLogs(tempLog);
            }

            mergeState.MergeLogs(childrenLog);
        }

        /// <summary>
        /// Check if two <see cref="BaseElement"/> have equal number of dependencies with equal <see cref="BaseElement.GetID()"/>.
        /// </summary>
        /// <param name="baseElement">Base element.</param>
        /// <param name="mods">Element to merge on to the base element.</param>
        /// <returns>True if mods has any dependencies elements with the same id in base element.</returns>
        private static bool CheckDependenciesChanged(BaseElement baseElement, BaseElement mods)
        {
            // True when the dependency ID lists differ in count or content, regardless of order,
            // and false whenever either side is empty. Example: [3, 5] against [5, 3] gives false,
            // while [3] against [3, 7] gives true by count.
            if (baseElement.IsEmpty() || mods.IsEmpty())
                return false;

            return baseElement.GetElementDependenciesIDs().Count != mods.GetElementDependenciesIDs().Count ||
                   baseElement.GetElementDependenciesIDs().Any(d => !mods.GetElementDependenciesIDs().Contains(d));
        }
    }
}
