/*
 * Merges a modifications tree into a base manifest tree in place and records each change in a
 * MergeState. The single-element overload handles inclusion first. A base that is not included
 * takes a clone of mods, and a mods element that is not included removes the base. When both are
 * present, it enters the element's path, merges attributes, then custom child elements, then any
 * type-specific IMergeable operator, and exits the path. The list overload pairs children by ID:
 * it removes children that are absent from mods, then merges or adds the rest. Each step writes
 * into a clone of the state and is folded back with MergeLogs, so entries logged earlier decide
 * whether a new change counts as a conflict.
 */
using System;
using System.Linq;

namespace Unity.Android.Gradle.Manifest
{
    static class Merger
    {
        /// <summary>
        /// Returns the merged element. This is the base object itself, except when the base is not
        /// included and a clone of mods takes its place, so callers must use the return value. When
        /// modsResolveConflicts is true, no change is raised as a conflict; each one is only
        /// logged.
        /// </summary>
        internal static T MergeElements<T>(T baseElement, T mods, MergeState mergeState, bool modsResolveConflicts) where T : BaseElement
        {
            // Collects this element's entries apart from the caller's state. It is folded back by
            // MergeLogs before returning on the removal path and on the path where both elements
            // are present.
            var elementMergeLog = mergeState.Clone();
            // Neither side is included, so nothing is merged and nothing is logged.
            if (!baseElement.IsIncluded && !mods.IsIncluded)
            {
                return baseElement;
            }

            if (!baseElement.IsIncluded)
            {
                // If the base element is not included just add the whole mods element as is.
                baseElement = (T)mods.Clone();
                // A clash means an earlier entry already exists for an attribute or child of this
                // unique name at the current path. Unlike the removal path, this branch writes
                // straight into mergeState rather than into the clone.
                if (!modsResolveConflicts && mergeState.ElementWasChanged(baseElement.GetUniqueName()))
                {
                    mergeState.AddConflict(new ElementMergeInfo(baseElement.GetID(),
                        mergeState.GetPath(baseElement.GetUniqueName()), MergeStateInfoEvent.Adding));
                }
                else
                {
                    mergeState.AddLog(new ElementMergeInfo(baseElement.GetID(),
                        mergeState.GetPath(baseElement.GetUniqueName()), MergeStateInfoEvent.Adding));
                }

                return baseElement;
            }

            if (!mods.IsIncluded)
            {
                // If the element in mods has been excluded delete it from the base
                if (!modsResolveConflicts && mergeState.ElementWasChanged(baseElement.GetUniqueName()))
                {
                    elementMergeLog.AddConflict(new ElementMergeInfo(baseElement.GetID(), mergeState.GetPath(baseElement.GetUniqueName()), MergeStateInfoEvent.Removing));
                }
                else
                {
                    elementMergeLog.AddLog(new ElementMergeInfo(baseElement.GetID(), mergeState.GetPath(baseElement.GetUniqueName()), MergeStateInfoEvent.Removing));

                    // If an existing conflict has been resolved change the log from conflict to a normal log
                    elementMergeLog.ResolveConflict(baseElement.GetID());
                }

                // The base object is removed and still returned, and the removal entry is folded
                // into the caller's state only after that.
                baseElement.Remove();
                mergeState.MergeLogs(elementMergeLog);
                return baseElement;
            }

            // If both elements are present we need to actually merge the content
            if (baseElement.GetID() != mods.GetID())
            {
                // Merging two present elements requires the same ID and the same name. A mismatch
                // throws before anything is logged into mergeState.
                throw new ArgumentException(
                    $"Unable to merge two {baseElement.GetName()} elements with different base");
            }

            if (baseElement.GetName() != mods.GetName())
            {
                throw new ArgumentException(
                    $"Unable to merge two elements with different names." +
                    $"Trying to merge elements with names {baseElement.GetUniqueName()} and {mods.GetUniqueName()}");
            }

            // Pushing the element's unique name makes the paths used by the sub-merges relative to
            // it. Each sub-merge clones the state after this push, and ExitElement pops the name
            // again before the collected entries reach the caller.
            mergeState.EnterElement(baseElement);
            // The attribute, custom-element and operator merges each start from the log as it
            // stood after entering. For that reason, attribute changes made here are not seen by
            // the later two merges when they check for clashes.
            var attributeMergeLog = mergeState.Clone();
            MergeAttributes(baseElement, mods, attributeMergeLog, modsResolveConflicts);
            elementMergeLog.MergeLogs(attributeMergeLog);

            // Merge any custom elements
            var customMergeLog = mergeState.Clone();
            // The return value is not needed because the list overload edits
            // baseElement.CustomElements and returns that same list.
            MergeElements(baseElement.CustomElements, mods.CustomElements, customMergeLog, modsResolveConflicts);
            elementMergeLog.MergeLogs(customMergeLog);

            // Operators are looked up by tag name. A null result means the element gets only the
            // attribute and custom-element merges.
            var mergeable = OperatorFactory.GetOperator<IMergeable>(baseElement.GetName());
            if (mergeable != null)
            {
                var mergeableLog = mergeState.Clone();
                mergeable.Merge(baseElement, mods, mergeableLog, modsResolveConflicts);
                elementMergeLog.MergeLogs(mergeableLog);
            }

            mergeState.ExitElement();
            mergeState.MergeLogs(elementMergeLog);
            return baseElement;
        }

        /// <summary>
        /// Pairs base and mods children by GetID; ToDictionary throws ArgumentException if either
        /// list holds two items with the same ID. Example with base IDs {1,2,3} and mods IDs
        /// {2,3,4}: 1 is removed, 2 and 3 are merged recursively (a mods item that is not included
        /// removes its base), and 4 is added to the base list.
        /// </summary>
        internal static ElementsList<T> MergeElements<T>(ElementsList<T> baseElements, ElementsList<T> mods, MergeState mergeState,
            bool modsResolveConflicts) where T : BaseElement
        {
            var elementsMergeLog = mergeState.Clone();
            var baseChildElements = baseElements.ToDictionary(item => item.GetID(), item => item);
            var modChildElements = mods.ToDictionary(item => item.GetID(), item => item);

            // First remove all elements that are in the base but not in the mods, and handle mods conflict resolution.
            var elementsToRemove = baseChildElements.Keys.Except(modChildElements.Keys).ToList();
            foreach (var id in elementsToRemove)
            {
                var elementName = baseElements.First(el => el.GetID() == id).GetUniqueName();
                // Unlike the single-element case, a change already logged on any enclosing element
                // on the current path also counts as a clash here.
                if (!modsResolveConflicts && mergeState.ElementOrParentWasChanged(elementName))
                {
                    elementsMergeLog.AddConflict(new ElementMergeInfo(id, mergeState.GetPath(elementName), MergeStateInfoEvent.Removing));
                }
                else
                {
                    // If these elements were only changed now, log it and don't add a conflict.
                    elementsMergeLog.AddLog(new ElementMergeInfo(id, mergeState.GetPath(elementName),
                        MergeStateInfoEvent.Removing));

                    // If an existing conflict has been resolved change the log from conflict to a normal log
                    elementsMergeLog.ResolveConflict(id);
                }

                // Dropping the ID from baseChildElements keeps the lookup in the loop below from
                // finding the removed element.
                baseChildElements.Remove(id);
                modChildElements.Remove(id);
                baseElements.RemoveElement(id);
            }

            // Logically it should make more sense to loop though the mods and add/merge all of them.
            foreach (var item in modChildElements)
            {
                // A mods item that has a base partner is merged, which also removes the base when
                // the mods item is not included; only a mods item without one is added.
                if (baseChildElements.TryGetValue(item.Key, out var baseElement))
                {
                    // Earlier Modifying conflicts for this element ID are marked resolved before
                    // recursing. Entries are shared between clones, so this also affects the
                    // caller's copy, and only a clash found by the child merge is reported afresh.
                    elementsMergeLog.ResolveConflict(item.Key, MergeStateInfoEvent.Modifying);
                    var elementMergeLog = mergeState.Clone();
                    // A base that is not included is replaced in its list by the returned clone.
                    var mergedElement = MergeElements(baseElement, item.Value, elementMergeLog, modsResolveConflicts);
                    if (mergedElement != baseElement)
                        baseElements[baseElements.ToList().IndexOf(baseElement)] = mergedElement;
                    elementsMergeLog.MergeLogs(elementMergeLog);
                }
                else
                {
                    baseElements.AddElement(item.Value);

                    // Items that are not included are added to the list without any log entry.
                    if (item.Value.IsIncluded)
                    {
                        if (!modsResolveConflicts && mergeState.ElementWasChanged(item.Value.GetUniqueName()))
                        {
                            // For the conflict entry, the unique name is read back from the base
                            // list after adding; the same ID is used for the lookup.
                            var elementName = baseElements
                                .First(el => el.GetID() == item.Key).GetUniqueName();
                            elementsMergeLog.AddConflict(new ElementMergeInfo(item.Key, mergeState.GetPath(elementName), MergeStateInfoEvent.Adding));
                        }
                        else
                        {
                            elementsMergeLog.AddLog(new ElementMergeInfo(item.Value.GetID(), mergeState.GetPath(item.Value.GetUniqueName()), MergeStateInfoEvent.Adding));
                        }
                    }
                }
            }
            mergeState.MergeLogs(elementsMergeLog);
            return baseElements;
        }

        /// <summary>
        /// Brings baseElement's attributes in line with mods. Default attributes take mods' value,
        /// custom attributes are added or updated, and custom attributes missing from mods are
        /// removed. Each change becomes an AttributeMergeInfo at the current path. MergeState.Add
        /// then turns it into a conflict when it clashes with an earlier change and
        /// modsResolveConflicts is false.
        /// </summary>
        private static void MergeAttributes(BaseElement baseElement, BaseElement mods, MergeState mergeState, bool modsResolveConflicts)
        {
            var attributesMergeLog = mergeState.Clone();

            // Calculate the diff between current and mods custom attributes
            var customAttributesNeedRemoving = baseElement.CustomAttributes.Keys.Except(mods.CustomAttributes.Keys).ToList();

            // First merge all default attributes
            foreach (var defaultPair in mods.DefaultAttributes)
            {
                // Assign to local var for cleaner code
                var modsAttribute = defaultPair.Value;
                // Looks up the base's default attribute under the same key that mods uses.
                var attribute = baseElement.DefaultAttributes[defaultPair.Key];

                // Both values unset at the same version: nothing changed.
                if (attribute.Value == null && modsAttribute.Value == null && attribute.Version == modsAttribute.Version)
                {
                    continue;
                }

                if (attribute.Value != null)
                {
                    // Example: base "true" and mods "true" at the same Version are skipped. Mods
                    // null gives a Removing entry and mods "false" gives a Modifying entry. The
                    // same value at a different Version is also logged as Modifying.
                    if (attribute.Value.Equals(modsAttribute.Value) && attribute.Version == modsAttribute.Version)
                    {
                        continue;
                    }

                    var mergeEvent = modsAttribute.Value == null ? MergeStateInfoEvent.Removing : MergeStateInfoEvent.Modifying;
                    var logMessage = new AttributeMergeInfo(baseElement.GetID(), mergeState.GetPath(), mergeEvent, defaultPair.Key, attribute.Value, modsAttribute.Value);
                    baseElement.DefaultAttributes[defaultPair.Key].UpdateValue(modsAttribute.Value);
                    // With checkElementOnly false, a change logged for this attribute, its child
                    // path or any enclosing element counts as a clash.
                    attributesMergeLog.Add(logMessage, defaultPair.Key, modsResolveConflicts, false);
                }
                else
                {
                    // Reached whenever the base value is null, including when both values are null
                    // but the versions differ; that case is logged as Adding with a null new
                    // value.
                    var logMessage = new AttributeMergeInfo(baseElement.GetID(), mergeState.GetPath(), MergeStateInfoEvent.Adding, defaultPair.Key, null, modsAttribute.Value);
                    baseElement.DefaultAttributes[defaultPair.Key].UpdateValue(modsAttribute.Value);
                    // Adding a default attribute clashes only with an entry for this exact
                    // attribute or child path, not with changes to enclosing elements.
                    attributesMergeLog.Add(logMessage, defaultPair.Key, modsResolveConflicts, true);
                }
            }

            // Then merge all custom attribute
            foreach (var modAttributePair in mods.CustomAttributes)
            {
                // Assign to local var for cleaner code
                var modsAttribute = modAttributePair.Value;
                if (baseElement.CustomAttributes.TryGetValue(modAttributePair.Key, out var attribute))
                {
                    // Same value and version means there is nothing to log or update.
                    if (Equals(attribute.Value, modsAttribute.Value) && attribute.Version == modsAttribute.Version)
                    {
                        continue;
                    }

                    var mergeEvent = modsAttribute.Value == null ? MergeStateInfoEvent.Removing : MergeStateInfoEvent.Modifying;
                    var logMessage = new AttributeMergeInfo(baseElement.GetID(), mergeState.GetPath(), mergeEvent, modAttributePair.Key, attribute.Value, modsAttribute.Value);
                    baseElement.CustomAttributes[modAttributePair.Key].UpdateValue(modsAttribute.Value);
                    attributesMergeLog.Add(logMessage, modAttributePair.Key, modsResolveConflicts, false);
                }
                else
                {
                    var logMessage = new AttributeMergeInfo(baseElement.GetID(), mergeState.GetPath(), MergeStateInfoEvent.Adding, modAttributePair.Key, null, modsAttribute.Value);
                    baseElement.CustomAttributes.Add(modAttributePair.Key, modAttributePair.Value);
                    // Adding a custom attribute uses the wider check that includes enclosing
                    // elements, unlike adding a default attribute.
                    attributesMergeLog.Add(logMessage, modAttributePair.Key, modsResolveConflicts, false);
                }
            }

            // Finally remove all the missing ones
            foreach (var attrName in customAttributesNeedRemoving)
            {
                // The old value is read before removal so the log entry can show what was dropped.
                var previousValue = baseElement.CustomAttributes[attrName].Value;
                var logMessage = new AttributeMergeInfo(baseElement.GetID(), mergeState.GetPath(),
                    MergeStateInfoEvent.Removing, attrName, previousValue, null);
                baseElement.CustomAttributes.Remove(attrName);
                attributesMergeLog.Add(logMessage, attrName, modsResolveConflicts, false);
            }

            // Only now do the attribute entries reach the caller's state, so clash checks inside
            // this method see only the log as it was on entry.
            mergeState.MergeLogs(attributesMergeLog);
        }
    }
}
