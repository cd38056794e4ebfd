using System;
using System.Collections.Generic;

namespace Synozo.ScriptureEditor
{

    /// <summary>
    /// Interface for an annotation source.
    /// </summary>
    /// <remarks>
    /// Annotations checks for the presence of an annotation source in the SecondaryView of 
    /// ScriptureEditor and automatically  puts annotations in the secondary view if the annotation 
    /// source is found.
    /// </remarks>
    public interface AnnotationSource {

        /// <summary>
        /// Gets an enumeration of the annotations corresponding to the specified scrText name, 
        /// verse reference, and usfm.
        /// </summary>
        IEnumerable<Annotation> GetAnnotations(string textName, VerseRef verseRef, string usfm);

        /// <summary>
        /// Gets an enumeration of the annotations corresponding to the specified scrText name,
        /// verse reference, without USFM.
        /// </summary>
        /// <param name="textName"></param>
        /// <param name="verseRef">verse reference of the verse, chapter, or book</param>
        /// <remarks>This method can use an out of band data source, so it should be called less
        /// frequently than the overridden version that takes USFM. It is intended that this 
        /// method should be used to retrieve all annotations in a chapter. </remarks>
        /// <returns></returns>
        IEnumerable<Annotation> GetAnnotations(string textName, VerseRef verseRef);

        /// <summary>
        /// Gets a string containing the CSS used by this annotation source.
        /// </summary>
        /// <param name="zoom">The current zoom level.</param>
        string GetCss(double zoom);

        /// <summary>
        /// Whether the Scripture Selections passed to this AnnotationSource
        /// should be maintained on word boundaries.
        /// </summary>
        /// <returns>True to maintain selections on word boundaries; false not to do so.</returns>
        bool MaintainSelectionsOnWordBoundaries();

        /// <summary>
        /// Event raised when the annotations change.
        /// </summary>
        event EventHandler<AnnotationsChangedEventArgs> AnnotationsChanged;

        /// <summary>
        /// Assigns verses to the most appropriate AnnotationSource, which may not be this one.
        /// </summary>
        /// <param name="textName">The name of the project.</param>
        /// <param name="verses">The list of verses to assign.</param>
        void AssignVerses(string textName, List<VerseRef> verses);

    }

}
