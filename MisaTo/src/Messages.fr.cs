/*
 * Provides the French wording for the application's interface as one in-memory table that maps
 * each source string to the text to show instead; most keys are English, with some Spanish and
 * placeholder keys. The class derives from the GNU gettext GettextResourceSet. ReadResources fills
 * the inherited Table once under a lock and then raises the inherited TableInitialized flag, so
 * later calls return at once. Keys are matched exactly as written, so casing, ampersands, leading
 * and trailing spaces, and embedded line breaks all take part in each lookup. A static helper
 * returns an empty plural table, so no entry here carries plural forms.
 */
namespace MisaTo {
    
    
    /// <summary>
    /// Declares no fields of its own. Everything it holds lives in the inherited Table and
    /// TableInitialized members. Because ReadResources locks on the instance, each object guards
    /// only its own table, and separate instances never block each other while they fill.
    /// </summary>
    public class MisaTo_fr : global::GNU.Gettext.GettextResourceSet {
        
        /// <summary>
        /// Adds no entries at construction. A new instance has its translations only after
        /// ReadResources has run, so until then the table may be absent or empty.
        /// </summary>
        public MisaTo_fr() {
        }
        
        /// <summary>
        /// Fills the table with double-checked locking. The outer test lets every call after the
        /// first return without taking the lock, and the inner test stops a thread that waited on
        /// the lock from adding the entries again. That guard matters because Hashtable.Add throws
        /// ArgumentException for a key already in the table, so a second pass over the same table
        /// would fail at its very first entry.
        /// </summary>
        protected override void ReadResources() {
            // This test runs without the lock. If another thread is still adding entries, it sees
            // false here and goes on to wait at the lock below instead of returning early.
            if ((TableInitialized == false)) {
                // Locks on the object itself, so two threads filling the same set run one after
                // the other. Any outside code that also locks this instance will wait for the
                // whole fill, which covers hundreds of Add calls.
                lock (this) {
                    // Second test, made after the lock is taken. A thread that blocked while
                    // another finished the fill now sees true and leaves, so each key is added to
                    // a given table only once.
                    if ((TableInitialized == false)) {
                        // Builds a table only when none exists yet. If one is already there, its
                        // contents are kept and the entries below are added on top of them, so any
                        // key already present would make its matching Add throw.
                        if ((base.Table == null)) {
                            // A non-generic Hashtable stores keys and values as object, and string
                            // keys compare by string equality, which is ordinal and
                            // case-sensitive. For example, "NO" and "No" are separate keys, and a
                            // lookup of one never finds the other.
                            base.Table = new global::System.Collections.Hashtable();
                        }
                        // temp is a second reference to the very table held in base.Table, not a
                        // copy, so every Add below fills base.Table itself.
                        System.Collections.Hashtable temp = base.Table;
                        // Both strings open with a line break, because each verbatim literal
                        // starts right after @" at a line end; a lookup must pass that leading
                        // newline too. Line breaks inside verbatim literals are taken from this
                        // source file as saved, so changing the file's line endings changes these
                        // keys and values.
                        temp.Add(@"
Your MisaTo is going to be closed and updated.

Do you want to continue?", @"
MisaTo sera fermée pour la mise à jour.

Continuer?");
                        // Leading spaces are part of the key. This one has nine spaces before
                        // "clear selection". A six-space variant further down is a separate key
                        // with its own, differently padded value, and a lookup with any other
                        // amount of padding matches neither.
                        temp.Add(@"         clear selection", @"      éliminer la liste");
                        temp.Add(@"        open file", @"        voir fichier");
                        temp.Add(@"        search file", @"         recherche de fichiers");
                        // "        select files" with eight leading spaces, "    select files"
                        // with four, and the singular "    select file" are three distinct keys.
                        // Each returns its own padded French text, so the caller's padding decides
                        // which one is found.
                        temp.Add(@"        select files", @"         sélectionner fichiers");
                        temp.Add(@"       output folder", @"        voir dossier sortie");
                        // "       remove item" (seven spaces, lowercase i) and "     remove Item"
                        // (five spaces, capital I) differ in both padding and case. The table
                        // therefore holds them as two keys, even though both translate to the same
                        // words with different padding.
                        temp.Add(@"       remove item", @"        supprimer élément");
                        temp.Add(@"       see certificate", @"       voir certificat");
                        // A Spanish-worded key is matched as literal text like any other. Together
                        // with the English "see certificate" forms, one of which is padded with
                        // trailing spaces, three keys lead to the same French label. This is
                        // allowed because only keys must be unique.
                        temp.Add(@"       Ver certificado", @"       Voir certificat");
                        temp.Add(@"       View File", @"       voir fichier");
                        temp.Add(@"      clear selection", @"   éliminer la liste");
                        temp.Add(@"     remove Item", @"      supprimer élément");
                        // The key spans two lines, so the line break and the single leading space
                        // on the second line belong to it. A caller passing "smart verification"
                        // on one line does not match this entry; it matches the separate one-line
                        // key for that text.
                        temp.Add(@"     smart
 verification", @" vérification
 intelligente");
                        // A two-line key may map to a one-line value. Looking up the padded
                        // "digital" and "timestamp" pair returns just the single French word, with
                        // no line break or padding.
                        temp.Add(@"    digital
  timestamp", @"horodatage");
                        // Value padding is returned exactly as stored and need not mirror the
                        // key's. Here the key's second line has three leading spaces and the
                        // value's has five.
                        temp.Add(@"    manual
  verification", @" vérification
    manuel");
                        temp.Add(@"    select file", @"      sélectionner fichier");
                        temp.Add(@"    select files", @"       sélectionner fichiers");
                        temp.Add(@"    select signatures", @"     sélection signatures");
                        temp.Add(@"    View Report", @"    voir rapport");
                        temp.Add(@"  electronic
  signature", @" signature
 électronique");
                        temp.Add(@"- document verification", @"- vérifiez document");
                        temp.Add(@"- multiple verification", @"- vérificatión multiple");
                        temp.Add(@"&accept", @"&accepter");
                        // The ampersand need not sit in the same place in both strings. The key
                        // marks the first letter of "cancel", while the value marks the second
                        // letter of "annuler". The & is ordinary text here and stays part of both
                        // strings.
                        temp.Add(@"&cancel", @"a&nnuler");
                        // "&Remove" is distinct from the plain "Remove" and from "remove library"
                        // later on. The ampersand and the capital R both take part in matching, so
                        // each variant has to be added separately.
                        temp.Add(@"&Remove", @"&Éliminer");
                        temp.Add(@"&Search", @"&Rechercher");
                        // The ≥ sign is a non-ASCII character stored in both strings, so the key
                        // matches only a caller string that holds the same code point. The number
                        // inside is plain text, not a value that this code checks.
                        temp.Add(@"* ( Values ≥ 16000 )", @"* ( Valeurs ≥ 16000 )");
                        // The value ends in a line break that the key lacks, so the text returned
                        // for this notice is one line longer than the English original.
                        temp.Add(@"* Note: It is recommended not to change these values.
It may cause malfunction of the application.", @"*Attention: Il est recommandé ne pas changer ces valeurs.
Il peut provoquer un dysfonctionnement de l'application.
");
                        // The prefix before the Spanish sentence is part of the key and must be
                        // included in a lookup. The French value has no such prefix, so the
                        // returned text is not shaped like its key.
                        temp.Add(@":FAULT:Aceptando lo introducido en este formulario todos los elementos listados en la pantalla anterior se eliminarán y solamente quedará pendiente de procesar esta nueva selección.", @"Accepter ce que vous entrez dans ce formulaire tous les éléments énumérés à l'écran précédent sera supprimé et ne serait au courant de ce nouveau processus de sélection.");
                        temp.Add(@"Not available", @"Non disponible");
                        // In a verbatim literal a doubled quote stands for one quote and a
                        // backslash is plain text. So @"\""\""" holds exactly four characters:
                        // backslash, quote, backslash, quote. The key and the value are the same.
                        temp.Add(@"\""\""", @"\""\""");
                        // Entries whose value equals the key, such as this one and the arrow,
                        // counter and number strings after it, still give those strings an entry
                        // in the table. Looking them up returns the same text.
                        temp.Add(@"|", @"|");
                        temp.Add(@"►", @"►");
                        temp.Add(@"1 of n", @"1 of n");
                        temp.Add(@"13", @"13");
                        temp.Add(@"15", @"15");
                        temp.Add(@"47004  -  Valladolid (Spain)", @"00000  -  Villexemple (Espagne)");
                        // This longer message ends with the same words as the newline-led key at
                        // the top, but a Hashtable matches whole keys only. Neither entry is found
                        // through the other, so each wording needs its own Add.
                        temp.Add(@"A new Update for MisaTo is ready for install.

Your MisaTo is going to be closed and updated.

Do you want to continue?", @"Une nouvelle mise à jour est prêt à installer MisaTo.

MisaTo sera fermée à la mise à niveau.
Continuer?");
                        // The space before the full stop in the key is significant. A caller that
                        // writes the sentence without that space does not find this entry.
                        temp.Add(@"A newer version of MisaTo has been detected .
FOR YOUR SECURITY, you should update your computer.", @"Il a détecté une version plus récente de MisaTo. 
POUR VOTRE SÉCURITÉ, vous devez mettre à jour votre ordinateur.");
                        temp.Add(@"About MisaTo", @"Sur MisaTo");
                        // The value gains an ampersand that the key does not have, so "Accept"
                        // yields "&Accepter". The lowercase "&accept" entry near the top is a
                        // separate key with its own lowercase value.
                        temp.Add(@"Accept", @"&Accepter");
                        temp.Add(@"Access update", @"Accéder à la mise à jour");
                        temp.Add(@"Add associated signature or timestamp files:", @"Sélectionnez signatures et l'horodatages associés:");
                        temp.Add(@"add library", @"ajouter librairie");
                        temp.Add(@"Add new", @"Ajouter nouveaux");
                        temp.Add(@"Add TimeStamp to Electronic Signatures.", @"Ajouter Horodatage pour les signatures électroniques.");
                        // Placement among the Add calls has no effect on lookup. A Hashtable keeps
                        // no insertion order, so this entry and others placed out of alphabetical
                        // sequence are found the same way as the rest.
                        temp.Add(@"Define >>>", @"Définir >>>");
                        temp.Add(@"Advanced options", @"Options avancées");
                        // "Advanced options" and "Advanced Options" differ only in one capital
                        // letter. With case-sensitive keys, both can be added without the
                        // duplicate-key exception, and each returns its own differently
                        // capitalized value.
                        temp.Add(@"Advanced Options", @"Options Avancées");
                        temp.Add(@"Stablish Position by hand  -->", @"Établir la Position manuellement  -->");
                        temp.Add(@"Advise: Confirm operation required", @"Avertissement: Confirmation d'Opération");
                        temp.Add(@"All", @"Tous");
                        temp.Add(@"All files", @"Tous les fichiers");
                        // Both strings keep the same layout: a label, a | separator, then the *.*
                        // pattern. The pattern half is unchanged in the value, so only the label
                        // text differs between the two.
                        temp.Add(@"All files  (*.*)|*.*", @"Tous les fichiers  (*.*)|*.*");
                        temp.Add(@"All the fields marked with * must be introduced before accepting.", @"Vous devez remplir tous les champs marqués d'une * avant de poursuivre.");
                        temp.Add(@"An exception occurred at the certificate selection", @"Une exception s'est produite dans l'élection du certificat");
                        temp.Add(@"Analyzing coincidences", @"Analyse des correspondances");
                        temp.Add(@"Application Language", @"Langue de l'application");
                        temp.Add(@"Application PDF Manual", @"Manuel PDF du logiciel");
                        temp.Add(@"Apply", @"Appliquer");
                        temp.Add(@"Apply native signatures", @"Faire Signature intégré");
                        // Spanish keys such as this one and the two that follow map to identical
                        // Spanish values, so a lookup returns the original wording unchanged. The
                        // last of them also ends in two line breaks, which are part of both
                        // strings.
                        temp.Add(@"Aqui el nombre", @"Aqui el nombre");
                        temp.Add(@"Aqui la carpeta", @"Aqui la carpeta");
                        temp.Add(@"Aqui se indica la ruta o si no se encontró un texto aclarativo

", @"Aqui se indica la ruta o si no se encontró un texto aclarativo

");
                        // Short placeholder keys like these map to themselves. They are still
                        // separate entries, so another Add with one of these exact keys would
                        // throw.
                        temp.Add(@"asd1", @"asd1");
                        temp.Add(@"asd2", @"asd2");
                        temp.Add(@"asd3", @"asd3");
                        temp.Add(@"asd4", @"asd4");
                        temp.Add(@"asd5", @"asd5");
                        temp.Add(@"Associated signature(s) / timestamp(s)", @"Signatures / Horodatages associés:");
                        temp.Add(@"Authenticated Mode", @"Mode Identifié");
                        temp.Add(@"Authentication required", @"Requiert Authentification");
                        temp.Add(@"Authority: ", @"Autorité: ");
                        temp.Add(@"AUTO", @"AUTO");
                        temp.Add(@"Auto-detect PDF and perform embeded PDF Signatures.", @"Auto-détection PDF et effectuer intégrées Signatures PDF.");
                        temp.Add(@"Autoridad certificadora:", @"Autorité de certification:");
                        temp.Add(@"Back", @"Retour");
                        temp.Add(@"Bad signature structure.", @"Structure de la signature incorrecte.");
                        // The key has a space after the full stop, just before its line break, and
                        // that space counts in matching. The value's first line has no trailing
                        // space.
                        temp.Add(@"Basic Electronic Signatures. 
( Profile -BES; e.g. CMS / CAdES-BES )", @"Signatures Électroniques élémentaire.
( Profil -BES; ex. CMS / CAdES-BES )");
                        temp.Add(@"Basic PDF Signature. (PAdES-CMS / PAdES-BES)", @"PDF Signature élémentaire. (PAdES-CMS / PAdES-BES)");
                        temp.Add(@"Basic XML Signature. (XMLDsig)", @"XML Signature élémentaire. (XMLDsig)");
                        temp.Add(@"By default MisaTo starts up with the control panel.", @"Défaut MisaTo a commencé avec le Panneau de Contrôle.");
                        temp.Add(@"C/ Mantería, 16", @"C/ Ejemplo, 1");
                        temp.Add(@"CAdES profiles", @"CAdES profils");
                        // The three cancel entries behave differently. "Cancel" gives "A&nnuler"
                        // with a capital, "&cancel" gives lowercase "a&nnuler", and the suffixed
                        // "Cancelar_new" gives "Annuler" with no ampersand at all.
                        temp.Add(@"Cancel", @"A&nnuler");
                        temp.Add(@"Cancel signature if selected certificate has access methods
for revocation info but fails obtaining data", @"Annuler la signature si le certificat sélectionné a des méthodes
de révocation mais ne parvient pas à obtenir des données");
                        temp.Add(@"Cancel signature process if required TimeStamp is not available.", @"Annuler signature si l'Horodatage n'est pas disponible.");
                        // The _new suffix is part of the key, so a lookup must include it. The
                        // value has no suffix, so the translated text never shows it.
                        temp.Add(@"Cancelar_new", @"Annuler");
                        temp.Add(@"Can't complete certificate chain. Missing intermediate certificates.", @"Impossible de terminer la chaîne de confiance pour le certificat du signataire. Manquant certificats intermédiaires.");
                        temp.Add(@"Can't determine revocation status.", @"Impossible de déterminer l'état de révocation.");
                        temp.Add(@"Can't determine the validity of the TimeStamp.", @"Impossible de déterminer la validité de l'horodatage.");
                        temp.Add(@"Can't find signed file. Must be selected manually.", @"Il n'y a pas trouvé le fichier signé. Vous devez le sélectionner manuellement.");
                        temp.Add(@"Can't found associated signature / time stamp.", @"Impossible de traiter l'information associée.");
                        temp.Add(@"Can't import background image for PDF signature stamp", @"Impossible d'importer l'image vers le bas de la signature PDF");
                        temp.Add(@"Can't obtain included cert in PKCS7 license.", @"Échoué l'obtention des certificats inclus dans le PKCS7.");
                        temp.Add(@"Can't obtain revocation status for signer certificate.", @"Impossible d'obtenir l'état de révocation pour le signataire du certificat.");
                        temp.Add(@"Can't obtain revocation status for some certificate of the chain.", @"Impossible d'obtenir l'état de révocation d'un certificat de la chaîne.");
                        temp.Add(@"Can't obtain TimeStamp", @"Impossible d'obtenir l'horodatage");
                        temp.Add(@"Can't obtaing revocation values or references for the signature.", @"Impossible d'obtenir la révocation d'ajouter à la signature.");
                        temp.Add(@"Can't select files from output directory", @"Impossible de sélectionner les fichiers dans la sortie");
                        temp.Add(@"Can't validate an external file against a signature with internal signed data.", @"Nous avons tenté de valider un fichier externe avec une signature qui contient ses propres données en interne comme signés.");
                        temp.Add(@"Center", @"Centre");
                        temp.Add(@"Certificate authority:", @"Autorité de certification:");
                        temp.Add(@"Certificate doesn't meet the stablished requirements", @"Le certificat sélectionné ne répond pas aux exigences de validité établis");
                        temp.Add(@"Certificate has not a private key to sign", @"Le certificat sélectionné n'a pas de clé privée pour signer");
                        temp.Add(@"Certificate is expired but was valid when the signature was created.", @"Le certificat est expiré, mais était valide au moment de la signature.");
                        temp.Add(@"Certificate Options", @"Options de Certificat");
                        temp.Add(@"Certificate restrictions", @"Restrictions de Certificat");
                        temp.Add(@"Certificate selection", @"Sélection de Certificat");
                        // Two trailing spaces and a lowercase c make this key different from
                        // "Certificate selection" just above. The value keeps two trailing spaces
                        // of its own.
                        temp.Add(@"certificate selection  ", @"sélection certificat  ");
                        temp.Add(@"Certificate selection warning", @"Avertissement dans la sélection de certificat");
                        temp.Add(@"Certificate verification alert", @"Certificat de vérification d'alerte");
                        temp.Add(@"Certificate was revoked after the signature was created.", @"Le certificat a été révoqué, mais après la signature.");
                        temp.Add(@"Certificates", @"Certificats");
                        temp.Add(@"Certified PDF. These documents can't be modified.", @"PDF certifié. Vous ne pouvez pas modifier les documents certifiés.");
                        temp.Add(@"Chain build but root certificate not corresponding with correct one.", @"Création d'un chaîne correcte, mais le certificat racine interne n'est pas prédéfini.");
                        temp.Add(@"Changes will take effect when a restart of MisaTo occurs.", @"Les modifications prennent effet au relancement du MisaTo.");
                        temp.Add(@"check for updates now", @"vérifier les mises à jour maintenant");
                        temp.Add(@"Check Online Revocation Status for selected Certificates", @"Vérifier en ligne l'état de révocation des certificats sélectionnés");
                        temp.Add(@"Check Online Status of the certificate when MisaTo starts", @"Vérifier l'état en ligne du certificat lorsque MisaTo commence");
                        temp.Add(@"Check the news for MisaTo app in the web", @"Voir ce qui est nouveau sur le web MisaTo");
                        temp.Add(@"Checking Certificate Validity...", @"Vérification de la validité du certificat...");
                        temp.Add(@"Checking file type", @"Vérification des types");
                        temp.Add(@"Checking revocation", @"Vérification de révocation");
                        temp.Add(@"Choose your preferred TimeStamp Server:", @"Choisissez votre serveur d'Horodatage préféré:");
                        // Another key made of a Spanish sentence ending in _new. The whole string,
                        // suffix included, has to be passed to find the French value.
                        temp.Add(@"Cierre MisaTo y reintente la operación._new", @"Fermer MisaTo et recommencez l'opération.");
                        temp.Add(@"Clear All", @"Effacer tout");
                        temp.Add(@"Computing verification data", @"Calcul de vérification");
                        temp.Add(@"Configuration", @"Configuration");
                        temp.Add(@"Configuration option", @"Option de Configuration");
                        // Two different keys may share one value: this key and the singular form
                        // both return "Option de Configuration". Hashtable.Add enforces uniqueness
                        // only on keys.
                        temp.Add(@"Configuration options", @"Option de Configuration");
                        temp.Add(@"configure default certificate", @"configurer certificat par défaut");
                        temp.Add(@"configure output folder", @"configurer dossier de sortie");
                        temp.Add(@"Contact Form", @"Contactez via formulaire");
                        temp.Add(@"Control Panel", @"Panneau de Contrôle");
                        temp.Add(@"CONTROL PANEL", @"PANNEAU DE CONTRÔLE");
                        // The underscore sets this key apart from "CONTROL PANEL" with a space,
                        // yet both uppercase forms return the same uppercase value. "Control
                        // Panel" in mixed case is a third key with its own value.
                        temp.Add(@"CONTROL_PANEL", @"PANNEAU DE CONTRÔLE");
                        temp.Add(@"Correct Signature. Extracting license info.", @"La signature est correcte. Nous procédons à l'extraction des données signées");
                        temp.Add(@"Co-Sign information", @"Information sur les Co-Signatures");
                        temp.Add(@"Could not complete the operation. Please try again later.", @"Impossible de terminer l'opération. S'il vous plaît réessayer plus tard.");
                        temp.Add(@"Custom Mode   (consult manual)", @"Mode Personnalisé    (voir le manuel)");
                        temp.Add(@"das6", @"das6");
                        temp.Add(@"Data embedded in the signature has an executable format. You should only open it if you know and trust the source. Do you want to continue?", @"Les données intégrées dans la signature ont un format exécutable. Vous ne devez l'ouvrir si vous ne connaissez pas et approuvez la source d'entre eux. Continuer?");
                        temp.Add(@"Date", @"Date");
                        temp.Add(@"Date and Time", @"Date et temps");
                        temp.Add(@"Date fixed by the TimeStamp:", @"Temps mis dans l'horodatage:");
                        temp.Add(@"Default Hash Algorithm:", @"Algorithme de hachage par défaut:");
                        temp.Add(@"Default Mode", @"Mode par Default");
                        temp.Add(@"Default password for opening protected PDF files:", @"Mot de passe par défaut pour ouvrir les fichiers PDF protégés:");
                        temp.Add(@"Delete", @"Éliminer");
                        // The key ends with a line break that the value does not carry, so the
                        // returned French text is one line shorter. A lookup without the trailing
                        // newline misses this entry.
                        temp.Add(@"Details of the current Output Folder :
", @"Données de l'actuel dossier de sortie:");
                        temp.Add(@"Details of the currently selected certificate :", @"Données du certificat sélectionné::");
                        temp.Add(@"Digital PDF Signature", @"Signature intégré dans le PDF");
                        temp.Add(@"Digital Signature", @"Signature électronique");
                        temp.Add(@"Direct Mode", @"Mode Simple");
                        temp.Add(@"Directory:", @"Dossier:");
                        temp.Add(@"Signature", @"Signature");
                        temp.Add(@"Do you really want to perform a digital signature?", @"Il va procéder à la signature d'un document. Continuer?");
                        temp.Add(@"Do you really want to sign new selected file?", @"Voulez-vous signer le nouveau fichier sélectionné?");
                        temp.Add(@"Do you really want to verify new selected file?", @"Voulez-vous vérifier le nouveau fichier sélectionné?");
                        temp.Add(@"Document Page Size:", @"Taille de la page:");
                        temp.Add(@"Document verification", @"Vérifier document");
                        temp.Add(@"Down Foot position", @"Position: En bas");
                        temp.Add(@"Down Left position", @"Position: En bas à gauche");
                        temp.Add(@"Down Right position", @"Position: En bas à droite");
                        // The key's first line ends in a space before its line break, but the
                        // value's first line does not. The space therefore has to be present in a
                        // lookup even though it never appears in the returned text.
                        temp.Add(@"During the revocation cache time span, the revocation status 
for an electronic certificate will be remembered:", @"Pendant le laps de temps révocation cache, l'état de révocation
pour un certificat électronique se souviendra:");
                        temp.Add(@"Edit", @"Éditer");
                        temp.Add(@"edit library", @"edit librairie");
                        temp.Add(@"El instalador ha detectado que MisaTo está en ejecución._new", @"Le programme d'installation a détecté MisaTo en cours d'exécution.");
                        temp.Add(@"Electronic Signature", @"Signature Électronique");
                        temp.Add(@"Electronic Signature Type", @"Type de Signature Électronique");
                        // A two-line key whose first line ends in a space maps to a single-line
                        // value. The returned text loses both the break and the space, while
                        // matching still needs both.
                        temp.Add(@"Electronic Signatures with certificate and revocation refs. 
( Profile -C; e.g. CAdES-C )", @"Signatures Électroniques avec des réferences de certificats et de révocation. ( Profil -C; ex. CAdES-C )");
                        temp.Add(@"Electronic Signatures with certificate and revocation values.
( Profile -XL; e.g. CAdES-XL )", @"Signatures Électroniques avec des valeurs de certificats et de révocation. ( Profil -XL; ex. CAdES-XL )");
                        temp.Add(@"Enable log dump into configured file", @"Permettre le Log dans un fichier.");
                        temp.Add(@"Enable Pkcs11 functionality to use smart card certificates", @"Activer PKCS11 fonctionnalité pour l'utilisation de cryptographiques cartes");
                        temp.Add(@"Enable Signatures Log into configured file path", @"Activer le Reistre des Signatures dans le chemin du fichier");
                        temp.Add(@"Enable update warnings", @"Activer avis mise à jour");
                        // Language names are ordinary keys. The uppercase key returns an uppercase
                        // value, and a lookup of the same word in any other casing finds no entry.
                        temp.Add(@"ENGLISH", @"ANGLAIS");
                        temp.Add(@"Enter Password", @"Entrez mot de passe");
                        temp.Add(@"Enter Password (if necessary) :", @"Mot de passe (si nécessaire):");
                        temp.Add(@"Enter PIN for module", @"Entrez PIN pur le module");
                        temp.Add(@"Enter the Descriptive Name for the PKCS11 Library: (*)", @"Entrez un nom descriptif pur la libraire Pkcs11: (*)");
                        temp.Add(@"Enter the Descriptive Name for the TimeStamp server: (*)", @"Entrez un nom descriptif pour le Serveur d'Horodatage: (*)");
                        temp.Add(@"Enter the Path where the Library is located on your computer: (*)", @"Entrez la route où la libraire dans votre ordinateur: (*)");
                        temp.Add(@"Enter the URL of the TimeStamp server: (*)", @"Entrez l'URL pour le Serveur d'Horodatage: (*)");
                        temp.Add(@"Enter User name (if necessary) :", @"Nom d'utilizater (si nécessaire)");
                        // The value here is a regular literal rather than a verbatim one. It holds
                        // no backslashes, so the stored text is the same either way.
                        temp.Add(@"Enter your smart card PIN:", "Entrez le PIN de votre card:");
                        temp.Add(@"Error", @"Erreur");
                        temp.Add(@"Error information", @"Information sur l'erreur");
                        temp.Add(@"Explicit association", @"Association manuel");
                        temp.Add(@"Extended search", @"Recherche avancée");
                        temp.Add(@"Failure accessing to digital certificate. If you are using a SmartCard, ensure it's well connected.", @"Défaut d'accès au certificat électronique. Si vous utilisez une carte cryptographique de vérification vérifie qui est connecté.");
                        temp.Add(@"File", @"Archive");
                        temp.Add(@"File associated with the signature", @"Archive associé avec la signature");
                        temp.Add(@"File embedded", @"Signature intégré");
                        temp.Add(@"File name", @"Archive");
                        temp.Add(@"File type", @"Type de fichier");
                        temp.Add(@"Files", @"Archives");
                        temp.Add(@"Filter:", @"Filtrer:");
                        temp.Add(@"Result", @"Résultat");
                        temp.Add(@"Finalized service. Use another TSA server.", @"Service fini. Utilisez un autre TSA serveur.");
                        temp.Add(@"Firmado por:", @"Firmado por:");
                        temp.Add(@"First Page of PDF", @"Première page du PDF");
                        temp.Add(@"Folder Mode", @"Mode Dossier");
                        temp.Add(@"For your Security", @"Pour votre Sécurité");
                        temp.Add(@"For your SECURITY it is strongly recomended to keep update warnings enabled.", @"Pour votre SÉCURITÉ, il est recommandé de garder le mise à jour activé.");
                        temp.Add(@"Format:", @"Format:");
                        temp.Add(@"Format:  ", @"Format:  ");
                        temp.Add(@"Found coincidence file.", @"Trouvé correspondance.");
                        temp.Add(@"Found signature / time stamp associated.", @"Le fichier a des signatures et des horodatages joints.");
                        temp.Add(@"Frequently Asked Questions", @"FAQ");
                        temp.Add(@"General information", @"Information general");
                        temp.Add(@"Global Configuration", @"Configuración globaux");
                        temp.Add(@"Global configuration option", @"Option de configuration globale");
                        temp.Add(@"Global options", @"Options générals");
                        temp.Add(@"Good signature structure.", @"Structure de la signature correcte.");
                        // Lowercase sentence fragments such as this one and the next are whole
                        // keys in their own right. The table has no notion of partial matches, so
                        // only the exact fragment finds its value.
                        temp.Add(@"has been changed after the signature time.", @"ne correspond pas à la signature.");
                        temp.Add(@"has remained unchanged from the signature time.", @"correspond à la signature.");
                        temp.Add(@"Hash algorithm:", @"Algorithme de hachage:");
                        temp.Add(@"Hash data for the file:", @"Données de hachage du fichier:");
                        temp.Add(@"Hash data in the signature:", @"Données de hachage á la signature:");
                        temp.Add(@"Height:", @"Hauteur:");
                        temp.Add(@"Help", @"Aider");
                        temp.Add(@"Help Center", @"Centre d'Aide");
                        temp.Add(@"Host name", @"Adresse");
                        temp.Add(@"http://www.melrotor.com/", @"http://www.vendor.example/");
                        temp.Add(@"If you have any questions about the operation of MisaTo or encounter any incidents, please contact us via the following email address.", @"Si vous avez des questions concernant le fonctionnement de MisaTo ou rencontrez des problèmes, s'il vous plaît contactez-nous via l'adresse e-mail:");
                        temp.Add(@"Ignore Update", @"Ignorer Mise à jour");
                        temp.Add(@"Image File", @"Archive d'Image");
                        temp.Add(@"Image for background of PDF visible Stamp:", @"Image pour le fond du marque visible PDF:");
                        // The value is a regular literal in which \' is an escape for a plain
                        // apostrophe. The stored text therefore holds a single ', just as a
                        // verbatim literal with one apostrophe would.
                        temp.Add(@"In this moment, there is not an available update for this version.", "À l\'heure actuelle ne se trouve pas toute mise à jour pour cette version.");
                        // The key keeps the trailing space at the end of its first line, its
                        // dash-led lines and its closing line break, and every one of these
                        // characters must match. The value mirrors the closing line break, so the
                        // returned text ends the same way.
                        temp.Add(@"In this Signatures Log file, it will be saved data related to 
all signatures and timestamp operations in CSV format:
- signer
- files signed
- date and time of operation
... and other information
", @"Dans le Registre de Signature, il est enregistré  les données 
des opérations de signature ou d'horodatage au format CSV:
- Signer
- Les fichiers signés
- Date et heure de l'opération
... et d'autres informations
");
                        temp.Add(@"included in the signature itself", @"intégré dans la signature elle-même");
                        temp.Add(@"Incomplete certificate chain.", @"Chaîne de certification n'est pas complété");
                        temp.Add(@"Select PDF file for page previsualization:", @"Sélectionnez le fichier PDF pour la prévisualisation du page:");
                        temp.Add(@"Información del firmante", @"Information sur le signataire");
                        // Key and value each end in a line break. A lookup must include it, and
                        // the returned text also ends with one.
                        temp.Add(@"Input could be all documents, signatures and timestamps desired and the application tries to associate each one with its corresponding verification result.
", @"Vous pouvez entrer tous les fichiers, les signatures et les horodatages désirés et l'application tente d'associer chacun d'eux le résultat de la vérification.
");
                        temp.Add(@"Insert Localization/Region for PDF :", @"Insérez Localisation / Région pour PDF:");
                        temp.Add(@"Insert PDF Reason :", @"Insérez Motif de PDF:");
                        temp.Add(@"Integrity:  ", @"Intégrité: ");
                        temp.Add(@"Invalid PDF password.", @"Mot de passe PDF invalide.");
                        temp.Add(@"Invalid result", @"Incorrect");
                        temp.Add(@"Invalid signature.", @"La signature n'est pas valide.");
                        temp.Add(@"Invalid Signature. Verification problem.", @"La signature est incorrecte. Problèmes de vérification");
                        temp.Add(@"To record the existence of a document in a given date and hour, validity provided by the TSA.
Electronic certificate is not required. Only select the files and start process.", @"Il assure l'existence d'un fichier ou d'un document à une date et une heure donnée
Certificat électronique n'est pas requise. Sélectionnez les fichiers et lancer le processus");
                        temp.Add(@"It is highly recommended to stay updated with any new security matter.
Are you sure you want to turn off updates?", @"Il est fortement recommandé rester à jour avec une nouvelle de sécurité.
Etes-vous sûr de vouloir désactiver les mises à jour?");
                        temp.Add(@"It might be activated upon request of MisaTo Technical Service.", @"Il peut être activé à la demande du service technique MisaTo.");
                        temp.Add(@"It performs an automatic matching between files and digital signatures and/or timestamps, providing the validity status of signatures, timestamps and files.
( PKCS7 / CMS / CAdES, XMLDsig, XAdES, PDF signature / PAdES, Timestamps RFC3161 and OASIS XML TST )", @"Il effectue une mise en correspondance automatique entre les fichiers et les signatures et/ou l'horodatage attestant le statut de validité des signatures, l'horodatage et des fichiers.
( PKCS7 / CMS / CAdES, XMLDsig, XAdES, PDF signature / PAdES, Horodatage RFC3161 et OASIS XML TST )");
                        temp.Add(@"Keep MisaTo always updated. The application is in constant development and supervision to adapt it quickly to any cryptographic new.", @"Gardez MisaTo mise à jour. L'application est en constant développement et supervision, pour s'adapter rapidement à toute nouvelle cryptographique.");
                        temp.Add(@"label10", @"label10");
                        temp.Add(@"label11", @"label11");
                        temp.Add(@"label18", @"label18");
                        temp.Add(@"label19", @"label19");
                        temp.Add(@"label20", @"label20");
                        temp.Add(@"label21", @"label21");
                        temp.Add(@"label22", @"label22");
                        temp.Add(@"label23", @"label23");
                        temp.Add(@"label24", @"label24");
                        temp.Add(@"label25", @"label25");
                        temp.Add(@"label26", @"label26");
                        temp.Add(@"label27", @"label27");
                        temp.Add(@"label28", @"label28");
                        temp.Add(@"label29", @"label29");
                        temp.Add(@"label3", @"label3");
                        temp.Add(@"label9", @"label9");
                        temp.Add(@"labelFilePath", @"labelFilePath");
                        temp.Add(@"Language", @"Langue");
                        temp.Add(@"Last Page of PDF", @"Dernière page de PDF");
                        // Both strings hold four |-separated parts that alternate label and
                        // pattern. The key has a space before its first separator that the value
                        // lacks, and the *.dll and *.* patterns pass through unchanged.
                        temp.Add(@"Library |*.dll|All files|*.*", @"Libraire|*.dll|Tous les archives|*.*");
                        temp.Add(@"License cert chain not verified.", @"N'a pas été vérifié la chaîne de certificats dans le PKCS7");
                        temp.Add(@"License expired.", @"La licence a expiré.");
                        temp.Add(@"List of personal available certificates", @"Liste des certificats personnels disponibles");
                        temp.Add(@"List of TimeStamp Servers", @"Liste des serveur d'horodatage (TSA)");
                        temp.Add(@"Location", @"Lieu");
                        // The key's trailing space before its closing line break is part of the
                        // match. The value ends with a line break but not the space.
                        temp.Add(@"Log file is used to track possible incidences in implementation. 
", @"Le fichier du log peut être utilisé pour le soutien et le tracker.
");
                        temp.Add(@"Log options", @"Options de Log");
                        temp.Add(@"Log path configuration:", @"Route du fichier de Log:");
                        temp.Add(@"Login required", @"Requiert login");
                        temp.Add(@"manage timestamp server list", @"gérer la liste des serveur d'horodatage");
                        temp.Add(@"Manage TimeStamp Server list", @"Gestion du liste de serveurs d'Horodatage");
                        temp.Add(@"manage TSA Server    ", @"gestion des serveurs TSA ");
                        temp.Add(@"manual verification", @"vérification manuel");
                        temp.Add(@"Match of the signature with the associated file", @"Correspondance de la signature avec le fichier associé");
                        temp.Add(@"Match of the signature with the file:", @"Matching de fichier et de signature:");
                        temp.Add(@"Match of the TimeStamp with the signature:", @"Correspondance de l'horodatage avec la signature");
                        temp.Add(@"Match:  ", @"Correspondance:  ");
                        // Control-style names such as this and the alignment words after it map to
                        // themselves, so a lookup of them returns the input text unchanged.
                        temp.Add(@"menuStrip1", @"menuStrip1");
                        temp.Add(@"MiddleCenter", @"MiddleCenter");
                        temp.Add(@"MiddleLeft", @"MiddleLeft");
                        temp.Add(@"MiddleRight", @"MiddleRight");
                        temp.Add(@"min.", @"min.");
                        temp.Add(@"Name", @"Nom");
                        temp.Add(@"Name of selected file:", @"Nom du fichier sélectionné:");
                        temp.Add(@"Name of selected signatures / timestamps:", @"Nom de signatures et horodatages sélectionnés:");
                        temp.Add(@"Name of the signatures to verify", @"Nom de signatures et horodatages á vérifier");
                        temp.Add(@"Name:", @"Nom:");
                        temp.Add(@"Never remind me more this update", @"Pas de rappeler cette mise à jour au début");
                        temp.Add(@"New Library Data can't have a repeated descriptive name.", @"La nouvelle libraire PKCS11 ne peut pas avoir un nom descriptif qui existe déjà.");
                        temp.Add(@"New TimeStamp Server can't have a repeated descriptive name.", @"Ne peut pas être donné un nom descriptif qui existe déjà.");
                        temp.Add(@"Notices", @"Avis");
                        temp.Add(@"Next params allow you to set up visible mark features", @"Configurer la marque visible du PDF");
                        temp.Add(@"No", @"Non");
                        // "No" and "NO" are separate keys with values in matching case.
                        // Case-sensitive comparison keeps them apart, so a lookup of lowercase
                        // "no" finds neither.
                        temp.Add(@"NO", @"NON");
                        temp.Add(@"None of the personal certificates was able to perform a digital signature", @"Aucun certificat dans le store est valable pour signer");
                        temp.Add(@"Not available time.", @"Pas de date et l'heure.");
                        temp.Add(@"Not coincidence file found.", @"Il n'y avait pas de correspondance.");
                        temp.Add(@"Not included.", @"Non rapporté.");
                        temp.Add(@"Obtaining hash", @"Obtenir hachage");
                        temp.Add(@"Offline Help Center", @"Centre d'aide offline");
                        temp.Add(@"Only External Time Stamping", @"Seulement Horodatage indépendant");
                        temp.Add(@"Only use Certificates with Digital Signature purpose", @"N'utilisez que des certificats avec objet de signature électronique");
                        temp.Add(@"Only use Not Expired certificates", @"N'utilisez que des certificats Pas Expiré");
                        temp.Add(@"Only use Not Revoked certificates", @"N'utilisez que des certificats Pas Révoqués");
                        temp.Add(@"Opciones avanzadas Firma", @"Option avancée de Signature");
                        temp.Add(@"Operation Modes:", @"Modes d'opération:");
                        temp.Add(@"Operation result", @"Résultat de l'opération");
                        temp.Add(@"Options", @"Options");
                        temp.Add(@"Other contact data", @"Autres coordonnées:");
                        temp.Add(@"Other options", @"Autres options");
                        temp.Add(@"Output directory selection advise", @"Avertissement de Securité dans la sélection de destination");
                        temp.Add(@"Output file name is too long. It can't be opened.", @"Le fichier de sortie a un nom trop long. Ne pas être ouvert.");
                        temp.Add(@"Output folder", @"Dossier de Sortie");
                        temp.Add(@"Output Folder for signed Documents : ", @"Dossier de sortie pour les documents signés:");
                        temp.Add(@"Output Folder Options", @"Options de Dossier de Sortie");
                        temp.Add(@"Output mode", @"Mode de Sortie");
                        temp.Add(@"Output Mode", @"Mode de Sortie");
                        temp.Add(@"Output Options", @"Options de Sortie");
                        temp.Add(@"PAdES profiles", @"PAdES profils");
                        temp.Add(@"Page on PDF ...", @"Page au PDF ...");
                        temp.Add(@"Password", @"Mot de passe");
                        temp.Add(@"Password:", @"Mot de passe:");
                        temp.Add(@"Path of associated file:", @"Route du fichier associé à la signature:");
                        // The double space after "PDF" is part of this key, so a caller writing a
                        // single space there misses the entry. The value uses ordinary single
                        // spacing.
                        temp.Add(@"PDF  Signatures with certificate and revocation refs. ( PAdES-C )", @"Signatures PDF avec références de certificat et de révocation. ( PAdES-C )");
                        temp.Add(@"PDF Advanced Configuration", @"PDF Paramètres Avancés");
                        temp.Add(@"PDF Native Signature size reserved (Bytes) :", @"Taille pour la signature PDF (Bytes):");
                        temp.Add(@"PDF Options", @"Options de PDF");
                        temp.Add(@"PDF signature has included a creation time, from signers computer clock.", @"La signature de PDF a inclus le moment de la création, en partant de l'ordinateur du signataire.");
                        temp.Add(@"PDF information", @"Informations de PDF");
                        temp.Add(@"PDF Signatures with certificate and revocation values. ( PAdES-XL )", @"Signatures PDF avec valeurs de certificat et de révocation. ( PAdES-XL )");
                        temp.Add(@"PDF Visible Signature", @"Signature Visible PDF");
                        temp.Add(@"PDF visible widget", @"Marque visible PDF");
                        temp.Add(@"PDF with Usage Rights cannot be modified.", @"Le PDF a des Droits d'Utilisation et ne peut pas être modifié.");
                        temp.Add(@"Periodo de validez:", @"Période de validité:");
                        temp.Add(@"PKCS1 generation failed: probably you are using a certificate with wrong key, select another certificate", @"PKCS1 génération a échoué: probablement un certificat en utilisant avec une mot de passe invalide, sélectionnez un autre certificat");
                        temp.Add(@"PKCS11 libraries allow MisaTo to access smart cards as an alternative to CSP drivers", @"PKCS11 libraires permettent à MisaTo d'accéder une smart card comme une alternative aux driver CSP");
                        temp.Add(@"Pkcs11 Library", @"Libraire Pkcs11");
                        temp.Add(@"PKCS11 library options", @"PKCS11 options de librairies");
                        // "Pkcs11" and "PKCS11" spellings appear in different keys. Because lookup
                        // is case-sensitive, each spelling has to be passed exactly as it is
                        // written in its own key.
                        temp.Add(@"Pkcs11 Options", @"Options Pkcs11");
                        // Like the output-folder details key, this key ends in a line break and
                        // the value does not. The prompt text returned is one line shorter than
                        // the text used to find it.
                        temp.Add(@"Please. Type the password of PDF file:
", @"S'il vous plaît entrez le mot de passe du fichier PDF:");
                        temp.Add(@"Port number", @"Port");
                        temp.Add(@"Preferencias de la Firma", @"Préférences de Signature");
                        temp.Add(@"Preprocess completed", @"Prétraitement complet");
                        temp.Add(@"Select PDF for visualization", @"Sélectionnez PDF pour visualisation");
                        temp.Add(@"Previously selected certificate doesn't appear in the store. Please ensure that smart card is correctly inserted", @"Le certificat n'est pas prédéfini dans le magasin. Assurez-vous que la carte est bien connecté.");
                        temp.Add(@"Problem on file access", @"Problèmes d'accès au fichier");
                        temp.Add(@"Problem reading license file. Invalid format.", @"Problèmes de lecture du fichier de licence. Malformée");
                        temp.Add(@"Problems found checking revocation status.", @"Problèmes rencontrés vérifier l'état de révocation.");
                        temp.Add(@"Problems were found in trust checks.", @"Problèmes confiance au signataire.");
                        temp.Add(@"Process completed.", @"Élément traité.");
                        temp.Add(@"Processed", @"Traité");
                        temp.Add(@"Processing verification", @"Traitement vérification");
                        temp.Add(@"Processing...", @"Traitement...");
                        temp.Add(@"Product Id:", @"Id Produit:");
                        temp.Add(@"Progress status", @"État de l'operation");
                        temp.Add(@"Protected PDF failure.", @"Défaut PDF protégé.");
                        temp.Add(@"Proxy configuration", @"Configuration du Proxy");
                        temp.Add(@"Proxy options", @"Options de Proxy");
                        temp.Add(@"Prueba", @"prueba");
                        temp.Add(@"Reason", @"Motif");
                        temp.Add(@"Received hash with an invalid format.", @"Le hachage reçu ne correspond pas au format attendu");
                        temp.Add(@"Reference file", @"Le fichier");
                        temp.Add(@"Reintentar_new", @"Réessayer");
                        temp.Add(@"Related File", @"Archive associé");
                        temp.Add(@"Remove", @"Éliminer");
                        temp.Add(@"remove library", @"éliminer librairie");
                        temp.Add(@"reset default options", @"rétablir options par défaut");
                        temp.Add(@"Reset default values", @"Restaurer les valeurs");
                        temp.Add(@"Restricciones de Certificados", @"Certificat restrictions");
                        temp.Add(@"Revocation data attached was processed.", @"Il a traité la révocation inclus dans la signature.");
                        temp.Add(@"Revocation date: ", @"Date de revocation: ");
                        temp.Add(@"Revocation status of TimeStamp signer:", @"État de révocation du signataire:");
                        temp.Add(@"Revocation status:", @"État de révocation:");
                        temp.Add(@"Revocation: ", @"Révocatión: ");
                        temp.Add(@"Search", @"Rechercher");
                        temp.Add(@"Searching new updates...", @"Vérification des mises à jour...");
                        temp.Add(@"Security warning", @"Avertissement de Securité");
                        temp.Add(@"see certificate       ", @"voir certificat         ");
                        temp.Add(@"Select", @"Sélectionner");
                        temp.Add(@"Select a certificate to sign", @"Sélectionnez un certificat pour signer le document");
                        temp.Add(@"Select a TimeStamp Server (TSA):", @"Choisissez un serveur d'horodatage:");
                        temp.Add(@"Select Document Page for visible stamp", @"Sélectionnez la page de document pour la marque visible");
                        temp.Add(@"Select in the list the signer to analyze:", @"Sélectionnez dans la liste le signataire d'analyser:");
                        temp.Add(@"Select one or more files to sign", @"Sélectionnez un ou plusieurs fichiers à traiter:");
                        // Trailing spaces count: this key ends in five spaces and the value in
                        // four. A lookup of the unpadded "select output folder" finds nothing
                        // here.
                        temp.Add(@"select output folder     ", @"sélection dossier    ");
                        temp.Add(@"Select Position of PDF visible Stamp
(with PDF page preview)", @"Sélectionnez Position du marque visible
(avec prévisualisation)");
                        temp.Add(@"Select the file to verify and each one of the Signatures and / or external TimeStamps which the application must contrast with.
( PKCS7 / CMS / CAdES, XMLDsig, XAdES, PDF signature / PAdES, Timestamps RFC3161 and OASIS XML TST )", @"Sélectionnez le fichier à vérifier et à chacun des signatures et/ou l'horodatage externes laquelle la demande doit contraster avec.
( PKCS7 / CMS / CAdES, XMLDsig, XAdES, PDF signature / PAdES, Horodatage RFC3161 et OASIS XML TST )");
                        temp.Add(@"Select the file to verify:", @"Sélectionnez le fichier à vérifier:");
                        temp.Add(@"Select the position in the chart on the right.

If the selection is shown in red is invalid and it is not saved.

The dimensions are indicative and it will be moved in a relative way to the home page of the signed document..", @"Sélectionnez l'emplacement sur " + "\u200B\u200B" + @"le graphique vers la droite.

Si la sélection est affichée en rouge n'est pas valide et n'est pas enregistré.

Les dimensions sont approximatives et se déplacera en pour cent à la page du document signé.");
                        temp.Add(@"Select your Pkcs11 library", @"Sélectionnez PKCS11 libraire");
                        temp.Add(@"Selected cert has a revocation status unknown.", @"Le certificat sélectionné a un état de révocation inconnu.");
                        temp.Add(@"Selected cert has an incomplete source data for obtaining revocation info. Revoked status can not be stablished.", @"Le certificat sélectionné ne contient pas suffisamment d'informations pour localiser létat de révocation. Impossible de déterminer l'état de la révocation.");
                        temp.Add(@"Selected cert has an invalid digital signature.", @"Le certificat sélectionné a une signature invalide.");
                        temp.Add(@"Selected cert has not digital signature purpose.", @"Le certificat sélectionné ne contient pas de fins de signature donc ne devrait pas être utilisé pour signer des documents.");
                        temp.Add(@"Selected cert has not revocation source available. Revoked status can not be stablished.", @"Le certificat sélectionné n'a pas de mécanisme pour déterminer l'état de révocation. Impossible d'établir l'état de la révocation.");
                        temp.Add(@"Selected cert is a selfsigned certificate and would not be recognized for a third authority.", @"Le certificat sélectionné est un certificat auto-signé, donc n'est pas avalé par une entité reconnue.");
                        temp.Add(@"Selected cert is endorsed by a not recognized authority.", @"Le certificat sélectionné est approuvé par une autorité non reconnus.");
                        temp.Add(@"Selected cert is expired.", @"Le certificat a expiré.");
                        temp.Add(@"Selected cert is part of a chain that can not be completed.", @"Le certificat sélectionné fait partie d'une chaîne qui n'a pas pu être achevé.");
                        temp.Add(@"Selected cert is revoked.", @"Le certificat sélectionné est révoqué.");
                        temp.Add(@"Selected certificate has not an RSA key, therefore any digital signature will be performed", @"Le certificat sélectionné dispose d'une clé non-RSA donc il ne peut pas être considérée pour faire une signature électronique");
                        temp.Add(@"Selected certificate has not yet entered into its validity interval. ", @"Le certificat sélectionné n'a pas encore entré dans sa période de validité.");
                        temp.Add(@"Selected Certificate to sign:", @"Certificat électronique sélectionné:");
                        temp.Add(@"Selection items", @"Élément listé");
                        temp.Add(@"Services", @"Services");
                        temp.Add(@"Set the validity period for the revocation cache: ", @"Configurez la validité de la mémoire de révocation: ");
                        temp.Add(@"Set up the restrictions and requirements for the electronic certificates:", @"Configurez des restrictions pour les certificats électroniques:");
                        temp.Add(@"Set up your default preferences for the signature process:", @"Configurez vos préférences pour le processus de signature:");
                        temp.Add(@"Set up your preferences related to the format of electronic signatures:", @"Configurez vos préférences relatives au format des signatures électroniques:");
                        // Hash algorithm names map to themselves, so a lookup returns the same
                        // label text. Each of the four names is still its own key.
                        temp.Add(@"SHA-1", @"SHA-1");
                        temp.Add(@"SHA-256", @"SHA-256");
                        temp.Add(@"SHA-384", @"SHA-384");
                        temp.Add(@"SHA-512", @"SHA-512");
                        temp.Add(@"Show only the image on the PDF visible Stamp", @"Voir seulement l'image sur la marque visible PDF");
                        temp.Add(@"Show Visible Mark on PDF Document", @"Voir Marque visible sur le document PDF");
                        // The key "SI" and, further down, "Yes" both return "OUI". Shared values
                        // are allowed, and neither key matches the other's spelling or casing.
                        temp.Add(@"SI", @"OUI");
                        temp.Add(@"Sign", @"Signer");
                        temp.Add(@"SIGN", @"SIGNER");
                        temp.Add(@"Sign process advise", @"Avertissement dans le processus de signature");
                        temp.Add(@"Sign With TimeStamp", @"Signer avec Horodatage");
                        temp.Add(@"Sign Without Time-Stamp", @"Signer sans Horodatage");
                        temp.Add(@"Signature buffer not big enough.", @"Buffer trop petit pour la signature.");
                        temp.Add(@"Signature covers only part of the document.", @"La signature couvre seulement une partie du document.");
                        temp.Add(@"Signature creation date", @"Lors de la signature");
                        temp.Add(@"Signature does not match with signed content.", @"La signature ne correspond pas au contenu signé.");
                        temp.Add(@"Signature does not match with the file.", @"La signature ne correspond pas au fichier.");
                        temp.Add(@"Signature files", @"Archives de signature");
                        temp.Add(@"Signature files or signed PDF", @"Archives de signature et PDF signés");
                        temp.Add(@"Signature format", @"Format de Signature");
                        temp.Add(@"Signature has not creation time included.", @"N'indique pas l'instant auquel la signature etait fait.");
                        temp.Add(@"Signature includes a time stamp created by a third part.", @"Le signataire comprend un horodatage fourni par une TSA.");
                        temp.Add(@"Signature matchs with signed content.", @"La signature correspond au contenu signé.");
                        temp.Add(@"Signature matchs with the file.", @"La signature correspond au fichier.");
                        temp.Add(@"Signature not accepted by the user.", @"Non accepté l'opération de signature");
                        temp.Add(@"Signature not associated with any file.", @"Aucun fichier associée à la signature.");
                        temp.Add(@"Signature Options", @"Options de Signature");
                        temp.Add(@"Signature preferences", @"Signature préférences");
                        temp.Add(@"Signature structure doesn't meet integrity requirements.", @"La structure ne répond pas aux exigences d'intégrité.");
                        temp.Add(@"Signature structure meets integrity requirements.", @"La structure répond aux exigences d'intégrité.");
                        temp.Add(@"Signature with problems.", @"La signature a des problèmes.");
                        temp.Add(@"Signature / Stamp completed", @"Signature / Horodatage fini");
                        temp.Add(@"Signatures", @"Signatures");
                        temp.Add(@"Signatures / TimeStamp to contrast", @"Signatures / Horodatages pour contraster");
                        temp.Add(@"Signatures log", @"Registre signatures");
                        temp.Add(@"Signatures Log", @"Registre des Signatures");
                        temp.Add(@"Signatures Log Path configuration :", @"Registre des Signature - chemin de configuration:");
                        temp.Add(@"signed", @"signé");
                        temp.Add(@"Digitally signed by", @"Signé digitalement par");
                        temp.Add(@"Signed by:", @"Firmado por:");
                        // "Signed by:" and "Signed by: " differ only by the trailing space, so
                        // they are two keys with two separate values. Callers get one or the other
                        // depending on whether they include the space.
                        temp.Add(@"Signed by: ", @"Signé par: ");
                        temp.Add(@"Signed content attached in the signature.", @"Contenu signé inclus dans la signature.");
                        temp.Add(@"Signed data included in the signature itself.", @"es données signées sont inclus au signature.");
                        temp.Add(@"Signed file can not be found.", @"Il n'y a pas trouvé le fichier pour la signature.");
                        // The underscore form is a separate key from the spaced "signed by"
                        // phrases. Its value also keeps an underscore, so the returned text has no
                        // spaces.
                        temp.Add(@"signed_by", @"signe_par");
                        temp.Add(@"Signer certificate depends on an untrusted certificate autority. Maybe you must install CA certificates.", @"Le certificat du signataire est tributaire d'une entité qui n'est pas fiable. Vous aurez besoin d'installer l'autorité de certification racine.");
                        temp.Add(@"Signer certificate has an invalid signature, so it can be manipulated and it's untrusted.", @"Le certificat du signataire a une signature invalide donc peut être manipulée et n'est pas fiable.");
                        temp.Add(@"Signer certificate has no mechanism to check revocation status.", @"Le certificat du signataire n'a pas de mécanisme pour la consultation de l'état de révocation.");
                        temp.Add(@"Signer certificate has not digtal signature purpose.", @"Le certificat du signataire n'est pas requise pour la signature des documents.");
                        temp.Add(@"Signer certificate hasn't enough informatiom to check revocation status.", @"Le certificat du signataire n'a pas suffisamment d'informations pour vérifier l'état de révocation.");
                        temp.Add(@"Signer certificate is not revoked now.", @"Le certificat du signataire n'est pas révoquée à ce moment.");
                        temp.Add(@"Signer certificate is not revoked.", @"Le certificat du signataire n'est pas révoqué.");
                        temp.Add(@"Signer certificate is revoked but has an unknown status for the time when the signature was created.", @"Le certificat est révoqué mais son état est inconnu au moment de la réalisation de l'entreprise.");
                        temp.Add(@"Signer certificate is revoked.", @"Le certificat du signataire est révoqué.");
                        temp.Add(@"Signer certificate is self-signed and does not depend on a trusted certificate autority.", @"Le certificat est auto-signé.");
                        temp.Add(@"Signer certificate is time invalid and has an unknown status when the signature was created.", @"Le certificat du signataire est hors de sa période de validité et l'état est inconnu au moment de la signature.");
                        temp.Add(@"Signer certificate was revoked when the signature was created.", @"Le certificat a été révoqué au moment de la signature.");
                        temp.Add(@"Signer certificate was time invalid when the signature was created.", @"Le certificat du signataire avait expiré ou était invalide au moment de la signature.");
                        temp.Add(@"Signer certificate wasn't revoked when the signature was created..", @"Le certificat était valide au moment de la signature.");
                        temp.Add(@"Signer computer", @"Ordinateur du signataire");
                        temp.Add(@"Signer has included a creation time for the signature, from its own computer clock.", @"Le signataire a dit la date de la signature par l'horloge de son ordinateur.");
                        temp.Add(@"Signer information", @"Information sur le signataire");
                        temp.Add(@"Signer of associated TimeStamp:", @"Signataire de l'horodatage associé:");
                        temp.Add(@"Signer trust:", @"Confiance dans le signataire:");
                        temp.Add(@"Signers:", @"Signataires:");
                        temp.Add(@"Signing...", @"Signature...");
                        temp.Add(@"smart verification", @"vérification intelligente");
                        temp.Add(@"Some cert on chain does not fulfil time requirements.", @"Un certificat de la chaîne ne satisfait pas aux exigences de validité temporaire.");
                        temp.Add(@"Some certificate in certificate chain is revoked.", @"Un certificat de la chaîne a été révoqué.");
                        temp.Add(@"Some certificate of the chain has incomplete information to check revocation status.", @"Un certificat de la chaîne dispose d'informations incomplètes pour interroger l'état de révocation.");
                        temp.Add(@"Some certificate of the chain has no mechanism to check revocation status.", @"Un certificat de la chaîne ne dispose pas de mécanismes de consultation de l'état de révocation.");
                        temp.Add(@"Some certificate of the chain is time invalid and has an unknown status when the signature was created.", @"Un certificat de la chaîne de confiance n'est pas dans le période de validité et l'état est inconnu au moment de la signature.");
                        temp.Add(@"Some certificate of the chain was time invalid when the signature was created.", @"Un certificat de la chaîne de confiance n'était pas dans le période de validité au moment de la signature.");
                        temp.Add(@"Some computers or networks are configured to access Internet through a proxy.
Here you can set up your proxy configuration, to grant Internet access for MisaTo", @"Certains ordinateurs ou réseaux sont configurés pour accéder à Internet via proxy.
Vous pouvez configurer votre proxy, pour l'accès à Internet du MisaTo");
                        temp.Add(@"Some configuration options have been moved, in new MisaTo versions, to the control panel.
You can access it there from Global Options.", @"Plusieurs paramètres sont entrés dans les nouvelles versions de MisaTo, peut être consulté via les 
Options générales du Panneau de Contrôle.");
                        temp.Add(@"* Some devices or plattforms are incompatible with some
advanced algorithms.
In this cases, we recommend to use default SHA1 hash algorithm.", @"* Certains périphériques et plateformes sont incompatibles
avec certains algorithmes avancés.
Dans ce cas, nous vous recommandons d'utiliser par défaut l'algorithme SHA1.");
                        temp.Add(@"SPANISH", @"ESPAGNOL");
                        // Both start-process keys have two spaces inside. This one ends in five
                        // spaces and the next in six, so they are distinct keys that return the
                        // same padded value.
                        temp.Add(@"start  process     ", @"commencer       ");
                        temp.Add(@"start  process      ", @"commencer       ");
                        temp.Add(@"start and configuration", @"initiation et configuration");
                        temp.Add(@"Start by default chosen application next time MisaTo starts up", @"Option de lancement par défaut que vous sélectionnez ci-dessous la prochaine fois que vous exécutez le programme");
                        temp.Add(@"Starting...", @"Lancement...");
                        temp.Add(@"Startup Application", @"Application de Lancement");
                        temp.Add(@"Status", @"État");
                        temp.Add(@"Structure integrity:", @"Intégrité de la structure:");
                        temp.Add(@"subscribe (+)", @"souscrire (+)");
                        temp.Add(@"Subscribe to latest news", @"Souscrire aux nouvelles");
                        temp.Add(@"Support", @"Support");
                        temp.Add(@"Technical support", @"Support technique");
                        temp.Add(@"Temporal failure obtaining revocation status for signer certificate.", @"Obtention de l'état de révocation pour le certificat du signataire a échoué temporairement.");
                        temp.Add(@"Temporal failure obtaining revocation status for some certificate of the chain.", @"Obtention de l'état de révocation d'un certificat de la chaîne a échoué temporairement.");
                        temp.Add(@"Terms of Use", @"Licence d'Utilisation");
                        temp.Add(@"Test", @"prueba");
                        temp.Add(@"The application auto-detects Operating System (OS) language and adapts to it.", @"L'application auto-détecte la langue du système d'exploitation et s'y adapte.");
                        temp.Add(@"The application is in constant development and supervision to
adapt it quickly to any cryptographic new.", @"L'application est en constant développement et supervision pour
l'adapter rapidement à toute nouvelle cryptographique.");
                        temp.Add(@"The file can not be opened directly. Do you want to access file directory?", @"Pas capable d'ouvrir le fichier directement. Voulez-vous accéder au répertoire du fichier?");
                        temp.Add(@"The file is not accesible. If it's open by any program, close it and try again.", @"Le fichier n'est pas accessible. Si le fichier est ouvert par un programme, fermez-le et essayez à nouveau.");
                        temp.Add(@"There aren't personal certificates to perform signature", @"Il n'y a pas des certificats personnels pour signer");
                        temp.Add(@"There is another file with the same name", @"Il y a un fichier portant le même nom");
                        temp.Add(@"There is not a preselected certificate", @"Aucun certificat présélectionné");
                        temp.Add(@"There isn't any previous certificate selection", @"Non défini toute préalablement certifiées");
                        temp.Add(@"There isn't any RSA key certificate within the certificate store", @"Aucun certificat avec une clé RSA dans le store de certificats");
                        temp.Add(@"There was a problem obtaining revocation information of selected certificate.", @"Impossible d'obtenir les informations de révocation du certificat actuellement sélectionné.");
                        temp.Add(@"There was a problem obtaining revocation information of some certificate in certificate chain.", @"Impossible d'obtenir les informations de révocation d'un certificat dans la chaîne à ce moment.");
                        temp.Add(@"Theres is not a preselected output directory", @"Vous n'avez pas sélectionné le dossier de sortie");
                        temp.Add(@"These options are intended to be managed by advanced users.
", @"Ces options sont doit être gérés par des utilisateurs expérimentés.
");
                        temp.Add(@"This information will appear in the PDF signature / timestamp fields, as extra info related to it.", @"Ces informations apparaîtront dans les champs de signature / horodatage PDF, comme info supplémentaire.");
                        // The key has a blank line after its first sentence and ends in a line
                        // break. The value places its blank line at the end instead, so the line
                        // layout of the returned text follows the value alone.
                        temp.Add(@"This operation allows you to stablish the output file names for all signature or timestamp operations.

For more information about the modes, please consult the application user manual.
", @"Cette option vous permet de configurer les noms de fichiers de sortie pour les signatures ou d'horodatage.
Plus d'informations, consultez le manuel d'utilisateur.

");
                        temp.Add(@"This option erases all the timestamps servers introduced by the user, remaining only the TSA included by default in MisaTo. Do you want to continue?", @"Cette option supprime tous les serveurs d'horodatage entrées par l'utilisateur, et maintient que l'MisaTo prédéfini. Continuer?");
                        temp.Add(@"Time of signature", @"Lors de la signature");
                        // The + joins constant pieces into one value that carries two zero-width
                        // spaces between two words, and a later trust message is built the same
                        // way. Any comparison against such a value must include those characters;
                        // the keys themselves are plain text.
                        temp.Add(@"Time stamp doesn't match the signature.", @"L'horodatage ne " + "\u200B\u200B" + @"correspond pas à la signature.");
                        temp.Add(@"Time stamp matchs the signature.", @"L'horodatage correspond à la signature.");
                        temp.Add(@"Timestamp", @"Horodatage");
                        temp.Add(@"TimeStamp", @"Horodatage");
                        // Timestamp, TimeStamp and TIMESTAMP are three keys under case-sensitive
                        // comparison. The first two share one value, and the uppercase form has an
                        // uppercase value.
                        temp.Add(@"TIMESTAMP", @"HORODATAGE");
                        temp.Add(@"TimeStamp certificate authority:", @"Horodatage autorité:");
                        temp.Add(@"TimeStamp is not valid.", @"L'horodatage n'est pas valide.");
                        temp.Add(@"TimeStamp is valid.", @"L'horodatage est valide.");
                        temp.Add(@"TimeStamp Server", @"Serveur d'Horodatage");
                        temp.Add(@"TimeStamp Server info:", @"Info serveur d'horodatage:");
                        temp.Add(@"Timestamp server list", @"Liste serveur d'horodatage");
                        temp.Add(@"Timestamp server must have a syntax valid URL.", @"La route d'accès au serveur d'horodatage doit être une URL valide.");
                        temp.Add(@"Timestamp service of a trusted Timestamp Authority (TSA) provided for MisaTo", @"Service d'Horodatage d'une autorité de confiance (TSA) prévu par MisaTo");
                        temp.Add(@"TimeStamp validity:", @"Validité de l'horodatage:");
                        temp.Add(@"timestamped", @"horodatage");
                        temp.Add(@"Trust of TimeStamp signer:", @"Confiance dans le signataire de l'horodatage:");
                        temp.Add(@"Trust problems found for signer.", @"Problèmes de vérification de l'état " + "\u200B\u200B" + @"de confiance.");
                        temp.Add(@"Trust: ", @"Confiance: ");
                        temp.Add(@"Trusted signer.", @"Signataire de confiance.");
                        temp.Add(@"TSA defined by user", @"TSA définie par l'utilisateur");
                        temp.Add(@"TSA included with MisaTo", @"TSA fourni avec MisaTo");
                        temp.Add(@"TSA service of an authorized entity is ofered by Melrotor as a free service for MisaTo.", @"Le service d'horodatage d'une entité TSA reconnu est offert gratuitement par Melrotor à MisaTo.");
                        temp.Add(@"Type", @"Type");
                        temp.Add(@"Unable to verify online the revocation status of the selected cert.", @"Impossible de vérifier en ligne l'état de la révocation du certificat sélectionné.");
                        temp.Add(@"Untrusted signer.", @"Signataire pas confiable.");
                        temp.Add(@"Up Head position", @"Position: Entête");
                        temp.Add(@"Up Left position", @"Position: En haut à gauche");
                        temp.Add(@"Up Right position", @"Position: En haut à droite");
                        temp.Add(@"Update", @"Mettre à jour");
                        temp.Add(@"Update / Actualización", @"Mise à jour");
                        temp.Add(@"Update options", @"Options de Mise à jour");
                        temp.Add(@"Update Process", @"Process de Mise à jour ");
                        temp.Add(@"Update ready for install", @"Mise à jour prêt à installer");
                        temp.Add(@"URL of the timestamp", @"URL de l'horodatage");
                        temp.Add(@"URL of the Time-Stamp Server :", @"URL de serveur d'horodatage:");
                        temp.Add(@"Use Custom proxy settings", @"Définir Connexion via Proxy");
                        temp.Add(@"Use Default Internet Explorer proxy settings", @"Utilisez paramètres d'Internet Explorer faites dans");
                        temp.Add(@"Use Direct Connection (without proxy)", @"Utilisez Direct Connect (sans proxy)");
                        temp.Add(@"User", @"Utilisateur");
                        temp.Add(@"User defined", @"Défini par l'Utilisateur");
                        temp.Add(@"User explicitly indicates which file must contrast against a set of signatures and/or timestamps.", @"L'utilisateur doit explicitement indiquer quel document valider par une série de signatures et/ou des horodateurs.");
                        temp.Add(@"User license", @"Licence d'Utilisation");
                        temp.Add(@"User Manual", @"Manuel de l'utilisateur");
                        temp.Add(@"User name:", @"Nom d'Utilisateur:");
                        temp.Add(@"Users can configure here their desired Output Folder for their MisaTo digital signatures.", @"Les utilisateurs peuvent définir le Dossier de Sortie pour les signatures qui souhaitent faite par MisaTo.");
                        temp.Add(@"V X.X.X.X", @"v 1.0.0.0");
                        temp.Add(@"Valid result", @"Correcte");
                        temp.Add(@"Valid signature.", @"La signature est valide.");
                        temp.Add(@"Validity period:", @"Période de validité:");
                        temp.Add(@"Verification Legend", @"Légende de vérification");
                        temp.Add(@"Verification Report", @"Rapport de Vérification");
                        temp.Add(@"VERIFICATION REPORT", @"RAPPORT DE VÉRIFICATION");
                        temp.Add(@"Verify", @"Vérifier");
                        temp.Add(@"VERIFY", @"VÉRIFIER");
                        temp.Add(@"Version ", @"Version ");
                        temp.Add(@"view configured certificate", @"voir certificat configuré");
                        temp.Add(@"view selected folder", @"voir dossier sélectionné");
                        temp.Add(@"Visible signature", @"Signature visible");
                        temp.Add(@"Waiting for signature / stamp", @"En attendant Signature / Horodatage");
                        temp.Add(@"Waiting for verification", @"En attendant vérification");
                        temp.Add(@"Warning", @"Avertissement");
                        // "Warning" and "Warning result" both return "Avertissement", so the
                        // French text does not tell the two keys apart.
                        temp.Add(@"Warning result", @"Avertissement");
                        temp.Add(@"Warning: Disabling Updates", @"Avertissement: Mises à jour désactivation");
                        temp.Add(@"Warning: Invalid Selection", @"Avertissement: Sélection invalide");
                        temp.Add(@"Warning: Name conflict", @"Avertissement: Conflit de nom");
                        temp.Add(@"Web site allocating MisaTo module has not permission to perform digital signature operations.", @"Aucune autorisation pour le site qui abrite le component Melrotor");
                        temp.Add(@"Welcome", @"Accueil");
                        temp.Add(@"What do you want to do?", @"Que voulez-vous faire?");
                        temp.Add(@"Width:", @"Largeur:");
                        temp.Add(@"Would you like to continue working with it?", @"Voulez-vous continuer à travailler avec le certificat choisi?");
                        temp.Add(@"www.melrotor.com", @"www.vendor.example");
                        temp.Add(@"XAdES profiles", @"XAdES profils");
                        temp.Add(@"XML Signature with certificate and revocation refs. (XAdES-C)", @"XML Signature avec références de certificats et de révocation. (XAdES-C)");
                        temp.Add(@"XML Signatures with certificate and revocation values.( XAdES-XL )", @"XML Signature avec valeurs de certificats et de révocation.( XAdES-XL )");
                        temp.Add(@"XMLDSig/XAdES based signature", @"Signature basé á XMLDsig/XAdES");
                        temp.Add(@"Melrotor is an intermediate so it's not responsible of temporal unavailabilities of the service.", @"Melrotor est un intérmediaire donc pas responsable de l'interruption de service en temps opportun.");
                        temp.Add(@"Melrotor Systems, S.A.", @"Melrotor Systems, S.A.");
                        temp.Add(@"MisaTo", @"MisaTo");
                        temp.Add(@"MisaTo - Global Configuration", @"MisaTo - Configuration globale");
                        temp.Add(@"MisaTo - PIN request", @"Demande de PIN");
                        temp.Add(@"MisaTo - Sign", @"MisaTo - Signer");
                        temp.Add(@"MisaTo - Update Available ", @"MisaTo - Mise à jour disponible");
                        temp.Add(@"MisaTo  Update notices ensure that protocols and algorithms used are valid.
If for some reason they were committed and MisaTo is not updated, you signatures may no longer be valid.", @"Les avis pour les mises à jour s'assure que les protocoles et algorithmes utilisés par MisaTo sont valides.
Si pour une raison quelconque ils ont été commis et ne pas mettre à jour MisaTo, leurs signatures ne peuvent plus être valide.");
                        temp.Add(@"MisaTo - Verify", @"MisaTo - Vérifier");
                        temp.Add(@"MisaTo access Internet to perform some operations like revocation checks...", @"MisaTo accéde à Internet pour des opérations telles que contrôles de révocation ...");
                        temp.Add(@"MisaTo Configuration Panels", @"Configuration MisaTo");
                        // The key's first line ends in a space before the break, and its three
                        // lines become three differently divided French lines. Only the key's
                        // exact line breaks and spaces decide a match.
                        temp.Add(@"MisaTo has detected that some component 
has been outdated.
MisaTo must update this component now.", @"MisaTo a détecté qu'un composant a été
dépassée.
Puis procéder à la mise à jour.");
                        // A three-line key may map to a four-line value. The number of line breaks
                        // in the returned text follows the value, not the key.
                        temp.Add(@"MisaTo has detected that there is an update of 
some component.
It is HIGHLY RECOMMENDED to update now.", @"MisaTo a détecté la mise à jour
d'un composant.
FORTEMENT recommendé procéder
la mise à jour.");
                        temp.Add(@"MisaTo works well with protected PDF. You only need to
set up the protection password for the PDF to be operated.", @"MisaTo fonctionne bien avec les PDF protégés. Vous avez besoin de
configurer le mot de passe de protection pour le fichier PDF.");
                        temp.Add(@"xs@melrotor.com", @"support@vendor.example");
                        temp.Add(@"Yes", @"OUI");
                        temp.Add(@"You are disabling update notices. If you want to restore them you must access Configuration menu.", @"Est-ce la désactivation des avis de mise à jour. Si vous souhaitez restaurer doit alors accéder au menu de Configuration.");
                        temp.Add(@"You can also contact through our support form", @"Vous pouvez également nous contacter par formulaire web");
                        temp.Add(@"You can also select and fix your desired application language.", @"Vous pouvez également sélectionner la langue souhaitée ici.");
                        temp.Add(@"You can not select the same directory for the files and their signatures", @"Vous ne pouvez pas sélectionner le même répertoire pour les fichiers et leurs signatures");
                        // Each of the key's first two lines ends in a trailing space before its
                        // line break, and both spaces count when matching. The value's lines have
                        // no such spaces.
                        temp.Add(@"You can select a default certificate to perform digital signatures. 
This certificate appears at the start of MisaTo - Sign option as 
the selected one.", @"Vous pouvez sélectionner un certificat par défaut pour effectuer
des signatures digitales. Ce certificat apparaît au début de
MisaTo - Signer comme sélectionnée.");
                        temp.Add(@"You can select between the available options the start up option for MisaTo.", @"Choisissez entre les options disponibles pour le lancement du MisaTo.");
                        temp.Add(@"You can set up whether to include a visible mark that links to 
the embeded PDF electronic signature / timestamp", @"Vous pouvez configurer une marque visible que des liens vers
la signature / horodatage au format intégrée PDF");
                        temp.Add(@"You have not all permission to perform digital signature operations.", @"Ne contient pas de l'autorisation d'effectuer toutes les opérations. Départ");
                        temp.Add(@"You must configure the time-stamp server to perform this operation", @"Vous devez configurer le serveur d'horodatage pour effectuer cette opération");
                        temp.Add(@"You must select a certificate with private key.", @"Il faut sélectionner un certificat avec la clé privée");
                        temp.Add(@"You must select files to sign", @"Vous n'avez pas sélectionné les fichiers à signer");
                        temp.Add(@"You will need a certificate to perform digital signature", @"Vous aurez besoin d'un certificat eléctronique pour la signature");
                        temp.Add(@"PDF Embedded Signatures in PAdES-BES mode.", @"PDF Signatures dans PAdES-BES mode");
                        temp.Add(@"( PAdES-BES supported only in Adobe Reader X and later )", @"( PAdES-BES valide dans Adobe Reader X et plusieres )");
                        temp.Add(@"Open signed revision", @"Ouvrez révision signé");
                        temp.Add(@"Open the whole document", @"Ouvrez le document complet");
                        temp.Add(@"WARNING: This signature doesn't cover the whole PDF document", @"AVERTISSEMENT: Cette signature ne couvre pas la totalité du document PDF");
                        temp.Add(@"WARNING: PDF Signature is only partial", @"AVERTISSEMENT: Signature PDF n'est que partielle");
                        temp.Add(@"Invalid PIN. Please try again", @"Invalid PIN. S'il vous plaît réessayer");
                        temp.Add(@"Blocked PIN. Use the smart card tools to unblock your card", @"Bloquée PIN. Utilisez les outils de cartes à puce pour débloquer votre carte.");
                        // The filter identifier inside the sentence is the same in key and value,
                        // so only the surrounding words are translated.
                        temp.Add(@"Use adbe.pkcs7.sha1 filter for embedded PDF Signatures", @"Utilisez adbe.pkcs7.sha1 filtre dans les signatures intégrés PDF");
                        temp.Add(@"Attach digest when using adbe.pkcs7.detached signatures", @"Attacher hash dans les signatures adbe.pkcs7.detached");
                        temp.Add(@"(For compatibility with some non standard PDF readers or apps)", @"(Pour compatibilité avec non standard lecteurs PDF ou apps)");
                        temp.Add(@"Auto-detect PDF and perform embedded PDF TimeStamps.", @"Effectuer horodatages incorporés dans PDF par défaut");
                        temp.Add(@"( PDF embedded TimeStamp supported only in Adobe Reader X and later )", @"( Valide seulement dans Adobe Reader X et plusieres )");
                        temp.Add(@"Apply native timestamps", @"Faire Horodatage intégré");
                        temp.Add(@"Visible stamp", @"Marque visible");
                        temp.Add(@"Set up your default preferences for independent timestamps:", @"Configurez vos préférences pour le processus d'horodatage independent:");
                        temp.Add(@"File Verification Report", @"Rapport de Vérification de Fichier");
                        temp.Add(@"Timestamp Verification Report", @"Rapport de Vérification d'Horodatage");
                        temp.Add(@"Electronic Signature Verification Report", @"Rapport de Vérification de Signature électronique");
                        temp.Add(@"Name of file: ", @"Nom du fichier: ");
                        temp.Add(@"Directory: ", @"Répertoire: ");
                        temp.Add(@"In the next pages, there will be shown the verification reports for all the electronic signatures / timestamps associated with the verified file.", @"Dans les pages suivantes les rapports de vérification s'affichent pour chaque signature électronique / horodatage associées avec le fichier vérifiée.");
                        temp.Add(@"In the next pages, there will be shown the verification reports for the electronic signatures / timestamps.", @"Dans les pages suivantes les rapports de vérification s'affichent pour signature électronique / horodatage.");
                        // Both time-source keys start with a line break. This one also ends in a
                        // space, which key and value both carry.
                        temp.Add(@"
Time source: User computer. ", @"
Source de temps: L'ordinateur de l'utilisateur. ");
                        temp.Add(@"
Time source: UTC/ROA Spanish oficial Time Service", @"
Source de temps: UTC/ROA service oficial Temps - Espagne");
                        temp.Add(@"Report generation date: ", @"Date de génération de rapport: ");
                        temp.Add(@"Signatures / Timestamps associated: ", @"Signatures / Horodatages associées: ");
                        temp.Add(@"General Information", @"Information général");
                        temp.Add(@"of the signature", @"de la signature");
                        temp.Add(@"of the timestamp", @"de l'horodatage");
                        temp.Add(@"Match with the associated file", @"Correspondance avec le fichier associé");
                        temp.Add(@"A problem occurred while creating the PDF verification report.", @"Il y avait un problème dans la création du rapport de vérification PDF.");
                        // The key's first line ends with a space after the question mark, and the
                        // value keeps it too, so the two-line layout lines up across both strings.
                        temp.Add(@"Verification report has been created. Do you want to open the file? 
(It requires a PDF reader application)", @"Le rapport de vérification a été créé. Voulez-vous ouvrir le fichier? 
(Nécessite l'application de lecteur de PDF)");
                        temp.Add(@"Verification report created", @"Rapport de vérification créé");
                        temp.Add(@"Do you want to save the file?", @"Voulez-vous sauvegarder le fichier?");
                        temp.Add(@"A problem occurred while saving the file.", @"Il y avait un problème d'enregistrer le fichier.");
                        temp.Add(@"The signer recognizes to have created, approved, and sent the message.", @"Le signataire reconnaît avoir créé, approuvé, et envoyé le message.");
                        temp.Add(@"The signer recognizes to have received the content of the message.", @"Le signataire reconnaît avoir reçu le contenu du message.");
                        temp.Add(@"The TSP providing that indication has delivered a message in a local store accessible to the recipient of the message.", @"Le TSP fournissant cette indication a livré un message dans un magasin local accessible au destinataire du message.");
                        temp.Add(@"The entity providing that indication has sent the message (but not necessarily created it).", @"L'entité fournissant cette indication a envoyé le message (mais pas nécessairement créée).");
                        temp.Add(@"The signer has approved the content of the message.", @"Le signataire a approuvé le contenu du message.");
                        temp.Add(@"The signer has created the message (but not necessarily approved, nor sent it).", @"Le signataire a créé le message (mais pas nécessairement approuvé, ni envoyé).");
                        temp.Add(@"Commitment", @"Engagement");
                        temp.Add(@"Signer commitment:", @"Engagement du signataire:");
                        temp.Add(@"Signature Policy", @"Politique de Signature");
                        temp.Add(@"Signature policy", @"Politique de signature");
                        temp.Add(@"Policy ID should be a valid OID string", @"Id. de Politique doit être une chaîne OID valide");
                        temp.Add(@"Policy Id. (OID):", @"Id. de Politique (OID):");
                        temp.Add(@"Policy Id:", @"Id. de Politique:");
                        temp.Add(@"Policy Hash:", @"Hash de Politique:");
                        temp.Add(@"Policy URI:", @"URI de Politique:");
                        temp.Add(@"Origin", @"Origine");
                        temp.Add(@"Receipt", @"Réception");
                        temp.Add(@"Delivery", @"Livraison");
                        temp.Add(@"Sender", @"Expéditeur");
                        temp.Add(@"Approval", @"Approbation");
                        temp.Add(@"Creation", @"Création");
                        temp.Add(@"Select signer's commitment for electronic signatures:", @"Sélectionnez l'engagement du signataire pour les signatures électroniques:");
                        temp.Add(@"Insert signer's commitment in electronic signatures", @"Insérez l'engagement du signataire à la signature");
                        temp.Add(@"Define values for a specific electronic signature policy:", @"Définir des valeurs pour une politique de signature électronique:");
                        temp.Add(@"Insert policy values in electronic signatures", @"Insérer des valeurs de politique dans la signature");
                        temp.Add(@"Hash Value:", @"Valeur de Hash:");
                        temp.Add(@"Hash value should be a valid Base64 string", @"Le valeur de Hash doit être une chaîne Base64 valide");
                        temp.Add(@"Hash value not valid for selected algorithm.", @"Le valeur de Hash n'est pas valide pour l'algorithme sélectionné");
                        temp.Add(@"Policy URI should be a valid URI string", @"L'URL de politique doit être une chaîne URL valide");
                        temp.Add(@"There is no complete revocation info needed for LTV", @"Pas d'information de révocation nécessaire pour LTV");
                        temp.Add(@"TSA policy ID should be a valid OID string", @"Id de politique TSA doit être une chaîne OID valide");
                        temp.Add(@"Enter TSA policy Id (if necessary):", @"Id de politique TSA (si nécessaire):");
                        temp.Add(@"PDF requires a rebuilding process.", @"Le document PDF requiert reconstruction.");
                        temp.Add(@"Unsupported protection algorithm.", @"Algorithme de protection pas supporté.");
                        temp.Add(@"Signature field name to place the visible stamp:", @"Nom du champ de signature pour placer la marque visible:");
                        temp.Add(@"* Used by default if available", @"* Utilisé par défaut si disponible");
                        // The flag is raised only after the final Add, so the unlocked check at
                        // the top turns true only once the table is complete in this thread. If an
                        // Add throws before this line, the flag stays false.
                        TableInitialized = true;
                    }
                }
            }
        }
        /// <summary>
        /// Returns a new, empty Hashtable on each call, so this translation set has no entries with
        /// plural forms. Nothing is stored between calls, so changes a caller makes to the returned
        /// table do not carry over to the next call.
        /// </summary>
        public static global::System.Collections.Hashtable GetMsgidPluralTable() {
            global::System.Collections.Hashtable temp = new System.Collections.Hashtable();
            return temp;
        }
    }
}
