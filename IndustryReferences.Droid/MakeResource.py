#!/usr/bin/env python3
# Makes the Android head's Resource class as the Android build does: Debian's aapt compiles the
# manifest and Resources/ (file names lower-cased, .axml as .xml) into R.java, and each id there
# becomes a Resource.<Type>.<name> constant under the resource's own name.
import glob, os, re, shutil, subprocess, sys, tempfile

here = os.path.dirname(os.path.abspath(__file__))
stage = tempfile.mkdtemp()
os.makedirs(os.path.join(stage, 'gen'))
names = {}
for folder in sorted(os.listdir(os.path.join(here, 'Resources'))):
    source = os.path.join(here, 'Resources', folder)
    if not os.path.isdir(source):
        continue
    os.makedirs(os.path.join(stage, 'res', folder))
    for file in os.listdir(source):
        stem, ext = os.path.splitext(file)
        names[stem.lower()] = stem
        shutil.copy(os.path.join(source, file), os.path.join(stage, 'res', folder, stem.lower() + ('.xml' if ext == '.axml' else ext)))
subprocess.run(['aapt', 'package', '-f', '-m', '-J', os.path.join(stage, 'gen'), '-S', os.path.join(stage, 'res'),
                '-M', os.path.join(here, 'Properties', 'AndroidManifest.xml'),
                '-I', '/usr/share/android-framework-res/framework-res.apk'], check=True)
java = open(glob.glob(os.path.join(stage, 'gen', '**', 'R.java'), recursive=True)[0]).read()
lines = ['// Generated from Resources/ by MakeResource.py with aapt.', 'namespace IndustryReferences.Droid', '{',
         '    public partial class Resource', '    {']
for kind, body in re.findall(r'public static final class (\w+) \{(.*?)\n    \}', java, re.S):
    fields = re.findall(r'public static final int (\w+)=(0x[0-9a-f]+);', body)
    if fields:
        lines += ['        public partial class ' + ('Attribute' if kind == 'attr' else kind.capitalize()), '        {']
        lines += ['            public const int %s = %s;' % (names.get(name, name), value) for name, value in fields]
        lines += ['        }']
lines += ['    }', '}']
open(sys.argv[1], 'w').write('\n'.join(lines) + '\n')
shutil.rmtree(stage)
